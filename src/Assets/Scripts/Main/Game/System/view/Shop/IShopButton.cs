// An item button of the shop list: reports its item when clicked.
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public interface IShopButton {
	IObservable<IAPItemMaster.ItemElement> OnClickAsObservable();
}

// What every item button of the shop has: its Button, its product name and its item.
public class ShopItemButton: MonoBehaviour, IShopButton {
	[SerializeField]
	Button button;
	[SerializeField]
	Text productText;

	public IAPItemMaster.ItemElement Item { get; set; }

	public string ProductText { get { return productText.text; } set { productText.text = value; } }

	public IObservable<IAPItemMaster.ItemElement> OnClickAsObservable() {
		return button.OnClickAsObservable().Select(_ => Item);
	}
}

// An item button that also shows a price.
public class ShopPricedItemButton: ShopItemButton {
	[SerializeField]
	Text priceText;

	public string PriceText { get { return priceText.text; } set { priceText.text = value; } }
}
