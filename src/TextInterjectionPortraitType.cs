
/// <summary>
/// Portrait choices; NotSet is 0, so an unset value reads as NotSet.
/// </summary>
public enum TextInterjectionPortraitType {
	NotSet,
	MysteriousVoice,
}
