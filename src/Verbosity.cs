/// <summary>
/// Displayed is 0, so a default value of this type means the notification is shown.
/// </summary>
public enum Verbosity {
        Displayed,
        Silent //don't show the UI notification that the thing happened "Blarg has happened!" you know what I mean?
    }
