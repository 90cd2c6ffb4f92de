
/// <summary>
/// Music tracks. None and Length bracket the real ones.
/// </summary>
public enum MusicType {
	None,

	TitleTheme,
	MissionMusic,
	CityMapMusic,
	ComicTheme,

	Length,

	/// <summary>
	/// Other names for the tracks above.
	/// </summary>
	StartScreen = TitleTheme,
	MissionGeneral = MissionMusic,
	OutsideGeneral = CityMapMusic,
	Comic = ComicTheme
}
