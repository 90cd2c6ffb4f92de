
/// <summary>
/// Special sprite kinds: two logos between None (0) and Length (3).
/// </summary>
public enum SpecialSpriteType {
	None,

	GameLogo,
	ZenmevelLogo,

	Length
}
