/*
 * Keeps the in-app purchase items in a ScriptableObject list and lets callers index into it,
 * enumerate it, or find the level-unlock item for a world. Each ItemElement holds a per-platform
 * store id, a category and an Extra number. It also holds a Japanese and an English price, name
 * and description, and the Local properties pick one of each by the device's system language. A
 * price assigned at runtime through LocalPrice takes the place of both stored prices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Purchasing;

/// <summary>
/// 内課金の情報
/// </summary>
public class IAPItemMaster : ScriptableObject, IEnumerable<IAPItemMaster.ItemElement>
{
    public List<ItemElement> ItemElementList;

    /// <summary>
    /// World 0 searches UnLockLevel items and world 1 searches UnLockLuminous items for the first
    /// one whose Extra equals levelExtra. For example, world 1 with levelExtra 2 returns the first
    /// UnLockLuminous item with Extra 2, or null if there is none.
    /// </summary>
    public ItemElement SelectLevelUnlockItemId(int world,int levelExtra)
    {
        if (world == 0)
        {
            //通常の特定のレベル開放
            return ItemElementList.Where(item => item.Category == ItemElement.ItemCategory.UnLockLevel).FirstOrDefault(item => item.Extra == levelExtra);
        }else if (world == 1)
        {
            //イルミナスの特定のレベル開放
            return ItemElementList.Where(item => item.Category == ItemElement.ItemCategory.UnLockLuminous).FirstOrDefault(item => item.Extra == levelExtra);
        }
        // Any other world number has no unlock category, so the result is null.
        return null;
    }
    
    /// <summary>
    /// 内課金のひとつひとつの情報
    /// </summary>
    [System.Serializable]
    public class ItemElement
    {
        /// <summary>
        /// Sentinel of -1, and Code starts with this value; the shop sends elements that carry this
        /// code to the free hint video.
        /// </summary>
        public static readonly int NullCode = -1;
        public int Code = NullCode;
        public ProductType ProductType;
        public ItemCategory Category;
        public string IdUnityIAP;
        public string IdAndroid;
        public string IdIOS;
        public int Extra;
        private string localPrice;
        public string JpPrice;
        public string JpProductName;
        public string EnPrice;
        public string EnProductName;
        public string JpDescription;
        public string EnDescription;
        public bool HasRestoreReciept;

        public string LocalPrice
        {
            // A null or empty runtime price falls back to the stored price for the language. On a
            // Japanese device with no localPrice set, this returns JpPrice.
            get { return string.IsNullOrEmpty(localPrice) ? (IsJp() ? JpPrice : EnPrice) : localPrice; }
            set { localPrice = value; }
        }
        public string LocalProductName {get { return IsJp() ? JpProductName : EnProductName; }}
        public string LocalDescription {get { return IsJp() ? JpDescription : EnDescription; }}

        /// <summary>
        /// Only a system language of exactly Japanese counts; every other language gets the English
        /// texts.
        /// </summary>
        private static bool IsJp()
        {
            return (Application.systemLanguage == SystemLanguage.Japanese);
        }

        public override string ToString()
        {
            return string.Format("ProductType: {0}, Category: {1}, JpPrice: {2}, JpProductName: {3}", ProductType, Category, JpPrice, JpProductName);
        }

        /// <summary>
        /// 内課金の種類
        /// </summary>
        public enum ItemCategory
        {
            None,
            Hint,
            UnLockLevel,
            //全てのバナーを非表示
            RemoveADs,
            //ヒントとレベル開放のパック
            ItemPack,
            UnLockLuminous,
        }
    }

    /// <summary>
    /// Indexes ItemElementList directly, so an out-of-range index throws just as List does.
    /// </summary>
    public ItemElement this[int i]
    {
        get { return ItemElementList[i]; }
    }

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Yields ItemElementList in stored order, which lets foreach and LINQ work on the master
    /// itself.
    /// </summary>
    public IEnumerator<ItemElement> GetEnumerator()
    {
        return ItemElementList.GetEnumerator();
    }
}
