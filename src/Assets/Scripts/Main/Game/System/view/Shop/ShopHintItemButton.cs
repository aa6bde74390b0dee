// The shop button of a pack of hints; the best-value pack shows a badge.
using UnityEngine;
using UnityEngine.UI;

public class ShopHintItemButton: ShopPricedItemButton {
	[SerializeField]
	Text hintCountText;
	[SerializeField]
	GameObject badge;

	public int HintCount {
		// Parses the shown text, so it throws if that text is not an integer.
		get { return int.Parse(hintCountText.text); }
		set { hintCountText.text = value.ToString(); }
	}

	public bool IsBadgeVisible { get { return badge.activeSelf; } set { badge.SetActive(value); } }
}
