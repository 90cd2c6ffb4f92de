using System.Reflection.Emit;

//auto-generated on 2016-09-06 01:57:05


/// <summary>
/// NOTE: Do NOT change the order of these enums once in use.
/// They are serialized numberwise.
/// </summary>
public enum FogOfWarState : int {
	/// <summary>
	/// The value with bots able to shoot from the tile is 3, after CurrentVision. Code must not
	/// treat higher values as better vision.
	/// </summary>
	NeverSeen, // = 0
	SeenButNoCurrentVision, // = 1
	CurrentVision, // = 2
	SeenButNoCurrentVisionButBotsCanShootYouFromIt, // = 3
}
