using System.Reflection.Emit;

//auto-generated on 2016-09-18 00:12:08


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum BitmapFontType : int {
	/// <summary>
	/// The Rarity entries, 8 to 12, form one contiguous group. Length is 14, and font tables sized
	/// by it must grow with any new font.
	/// </summary>
	None, // = 0
	SpaceExplorerBlackOutline, // = 1
	SommetBlackTinyPlain, // = 2
	SommetLight, // = 3
	SommetBlackGradient, // = 4
	MirForParagraphs, // = 5
	SpaceExplorerLight, // = 6
	SpaceExplorerColoredBlackOutline, // = 7
	SpaceExplorerRarityBlue, // = 8
	SpaceExplorerRarityGreen, // = 9
	SpaceExplorerRarityOrange, // = 10
	SpaceExplorerRarityPurple, // = 11
	SpaceExplorerRarityWhite, // = 12
	SpaceExplorerGiant, // = 13
	Length, // = 14
}
