// The shop button that gives a free hint for watching a video.
public class ShopFreeHintButton: ShopItemButton {
}
