/*
 * Tints the price text and every listed image with one level color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LockedDialogPurchaseButton: MonoBehaviour {
	[SerializeField]
	List<Image> tintChangeImageList;

	[SerializeField]
	Text price;

	public void ApplyLevelColor(Color color) {
		price.color = color;
		tintChangeImageList.ForEach(image => {
			image.color = color;
		});
	}
}
