/// <summary>
/// Ring menu item states; Selected is 0, so it is the default.
/// </summary>
public enum RingMenuItemStatus {
    Selected,
    Unselected,
    Disabled
}
