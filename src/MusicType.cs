
/// <summary>
/// Music tracks. None and Length bracket the real ones.
/// </summary>
public enum MusicType {
	None,

	TitleTheme,
	MissionMusic,
	CityMapMusic,
	ComicTheme,

	Length
}
