
/// <summary>
/// Sound categories; GeneralSound is 0, so it is the default.
/// </summary>
public enum SoundType {
	GeneralSound,
	Interface,
	Ambience,
	VoiceNormal,
	VoiceLoud
}
