/// <summary>
/// Ring menu entries: UseSystemN has value N minus 1, then LookAround is 5; Length is 6.
/// </summary>
public enum RingMenuItemType {
    UseSystem1,
    UseSystem2,
    UseSystem3,
    UseSystem4,
    UseSystem5,
    LookAround,

    Length
}
