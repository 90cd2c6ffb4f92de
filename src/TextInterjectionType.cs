
/// <summary>
/// Holds only None and its Length sentinel, which equals 1.
/// </summary>
public enum TextInterjectionType {
	None,
	Length
}
