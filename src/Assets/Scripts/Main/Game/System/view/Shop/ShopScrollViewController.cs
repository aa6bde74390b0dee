/*
 * Builds the shop list from an IAPItemMaster and exposes every button's clicks as one stream of
 * the item that button holds. CreateList adds, in order, an optional complete-pack button, an
 * optional remove-ads button, a free-hint button, and one button per consumable hint product. Each
 * goes through AddButton, which parents it under content and records its click stream. The two
 * hide methods remove the optional buttons later; hiding the complete pack also hides remove-ads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.UI;

public class ShopScrollViewController: MonoBehaviour {
	[SerializeField]
	GameObject content;
	[SerializeField]
	GameObject shopCompletePackButtonPrefab;
	[SerializeField]
	GameObject shopRemoveAdsButtonPrefab;
	[SerializeField]
	GameObject shopFreeHintButtonPrefab;
	[SerializeField]
	GameObject shopHintItemButtonPrefab;

	List<IObservable<IAPItemMaster.ItemElement>> shopButtonObservableList = new List<IObservable<IAPItemMaster.ItemElement>>();

	private ShopCompletePackButton shopCompletePackButton;
	private ShopRemoveAdsButton shopRemoveAdsButton;

	private GAWrapper.StageClearEventAction shopReferrer;

	public void CreateList(IAPItemMaster master, int bestCode, bool withCompletePack, bool withRemoveAdsButton) {
		// Only the first entry of the ItemPack category is used, and it is looked up before the
		// flag is checked; the same holds for RemoveADs below.
		var completePackItem = master.FirstOrDefault(item => item.Category == IAPItemMaster.ItemElement.ItemCategory.ItemPack);
		if(withCompletePack) {
			shopCompletePackButton = AddButton<ShopCompletePackButton>(shopCompletePackButtonPrefab);
			shopCompletePackButton.Item = completePackItem;
			shopCompletePackButton.ProductText = completePackItem.LocalProductName;
			shopCompletePackButton.PriceText = completePackItem.LocalPrice;
			shopCompletePackButton.Description1Text = completePackItem.LocalDescription;
			shopCompletePackButton.Description2Text = "";
		}

		var removeAdsItem = master.FirstOrDefault(item => item.Category == IAPItemMaster.ItemElement.ItemCategory.RemoveADs);
		if(withRemoveAdsButton) {
			shopRemoveAdsButton = AddButton<ShopRemoveAdsButton>(shopRemoveAdsButtonPrefab);
			shopRemoveAdsButton.ProductText = removeAdsItem.LocalProductName;
			shopRemoveAdsButton.PriceText = removeAdsItem.LocalPrice;
			shopRemoveAdsButton.Item = removeAdsItem;
		}

		var freeHintButton = AddButton<ShopFreeHintButton>(shopFreeHintButtonPrefab);
		// Fills the localized text's placeholder with a count of 1.
		freeHintButton.ProductText = string.Format(TextData.Text(502), 1);
		// The free-hint button carries an item with only default values, which is what its click
		// emits.
		var freeHintItem = new IAPItemMaster.ItemElement {
		};
		freeHintButton.Item = freeHintItem;

		// ヒント買い切りアイテムのみ
		master
		  .Where(item => item.ProductType == ProductType.Consumable)
		  .Where(item =>  item.Category == IAPItemMaster.ItemElement.ItemCategory.Hint)
		  .ToList()
		  .ForEach(item => {
		  ShopHintItemButton shopHintItemButton = AddButton<ShopHintItemButton>(shopHintItemButtonPrefab);
								
		  shopHintItemButton.ProductText = item.LocalProductName;
		  shopHintItemButton.PriceText = item.LocalPrice;
		  shopHintItemButton.HintCount = item.Extra;
		  shopHintItemButton.IsBadgeVisible = (item.Code == bestCode);
		  shopHintItemButton.Item = item;
		});
	}

	public IObservable<IAPItemMaster.ItemElement> OnButtonClickAsObservable() {
		// Merges the click streams recorded by AddButton.
		return Observable.Merge(shopButtonObservableList);
	}

	public void HideCompletePackButton() {
		Destroy(shopCompletePackButton.gameObject);
		HideRemoveAdsButton();
	}

	public void HideRemoveAdsButton() {
		if(shopRemoveAdsButton == null) {
			return;
		}
		Destroy(shopRemoveAdsButton.gameObject);
	}

	/// <summary>
	/// T must be on the prefab's root object, since GetComponent looks only there.
	/// </summary>
	T AddButton<T>(GameObject prefab) where T : IShopButton {
		var button = Instantiate(prefab);
		button.transform.SetParent(content.transform, false);
		T shopButton = button.GetComponent<T>();
		shopButtonObservableList.Add(shopButton.OnClickAsObservable());
		return shopButton;
	}
}
