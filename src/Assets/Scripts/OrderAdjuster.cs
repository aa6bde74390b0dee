/*
 * Keeps UI draw order tidy: each registered line moves to the next sibling index when it fills,
 * and OrderAll reparents every object with a mapped tag under that tag's root. Clear destroys
 * everything both lists hold and restarts the index at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Main.Game;

/// <summary>
/// GameObject の表示順を整理する
/// RD1000 では LineController が流れていくと、表示順がぐちゃぐちゃになるので、途中で表示順を整理してやる
/// </summary>
public class OrderAdjuster : MonoBehaviour {

	[SerializeField]
	private Transform ArrowRoot;

	private Dictionary<string, Transform> orderMap;
	private int depth;

	private readonly List<LineController> drawObjectList = new List<LineController>();
	private readonly List<GameObject> reorderedList = new List<GameObject>();

	private void Awake() {
		orderMap = new Dictionary<string, Transform>()
		{
			{"Arrow", ArrowRoot},
		};
	}

	public void AddLine(LineController lineController) {
		lineController.OnFill += OnLineFill;
		drawObjectList.Add(lineController);
	}

	private void OnLineFill(LineController lineController) {
		// Sibling indices grow with each fill, so a line filled later sits after earlier ones and
		// is drawn over them.
		lineController.transform.SetSiblingIndex(depth++);
	}

	public void Clear() {
		reorderedList.ForEach(Destroy);
		reorderedList.Clear();
		drawObjectList.ForEach(line => Destroy(line.gameObject));
		drawObjectList.Clear();
		depth = 0;
	}

	/// <summary>
	/// tagName の GameObject を parent の子供に移す
	/// </summary>
	public void OrderAll() {
		foreach (var item in orderMap) {
			Order(item.Key, item.Value);
		}
	}

	public void Order(string tagName, Transform parent) {
		var list = GameObject.FindGameObjectsWithTag(tagName);
		foreach (var item in list) {
			reorderedList.Add(item.gameObject);
			// Passing true keeps the world position, so moved objects stay where they were.
			item.transform.SetParent(parent, true);
		}
	}
}
