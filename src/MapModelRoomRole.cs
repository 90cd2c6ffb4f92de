/// <summary>
/// Role of a map model area: room, hallway or door; None is the default.
/// </summary>
public enum MapModelRoomRole {
    None,

    Room,
    Hallway,
    Door

}
