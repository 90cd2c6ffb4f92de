/// <summary>
/// Four visibility modes; the zero default is Dynamic, not None, so unset fields read as Dynamic.
/// </summary>
public enum Visibility {
        Dynamic,
        Static,
        Always,
        None
    }
