// The shop button of the complete pack (every level and hints).
using UnityEngine;
using UnityEngine.UI;

public class ShopCompletePackButton: ShopPricedItemButton {
	[SerializeField]
	Text description1Text;
	[SerializeField]
	Text description2Text;

	public string Description1Text { get { return description1Text.text; } set { description1Text.text = value; } }
	public string Description2Text { get { return description2Text.text; } set { description2Text.text = value; } }
}
