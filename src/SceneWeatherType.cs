
/// <summary>
/// Scene weather kinds; None is 0 and Length is 9.
/// </summary>
public enum SceneWeatherType {
	None,
	RainDark,
	HeatGlow,
	RainLight,
	Snow,
	Water,
	SnowLight,
	Sparkle,
	AIWar,
	Length
}
