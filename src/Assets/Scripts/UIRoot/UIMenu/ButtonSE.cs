/*
 * Plays the select sound effect each time the pointer clicks this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Main.Game
{
	public class ButtonSE : MonoBehaviour, IPointerClickHandler {

		public void OnPointerClick(PointerEventData pointerEventData)
		{
			SoundManager.Instance.PlaySE(SoundManager.SEType.Select);
		}
	}
}
