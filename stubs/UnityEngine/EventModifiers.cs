// Stand-in for the engine's UnityEngine.EventModifiers: the modifier keys held during an event.
namespace UnityEngine
{
    [System.Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8,
    }
}
