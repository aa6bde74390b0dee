// The shop button that removes the ads.
public class ShopRemoveAdsButton: ShopPricedItemButton {
}
