// Stand-in for the engine's UnityEngine.Event: the GUI event being handled in OnGUI
// (Event.current), set by EngineLoop for each Layout, mouse, key and Repaint event.
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; internal set; }

        public EventType type;
        public EventType rawType;
        public int button;
        public KeyCode keyCode = KeyCode.None;
        public char character;
        public EventModifiers modifiers;
        /// <summary>
        /// Mouse position in GUI pixels from the top left.
        /// </summary>
        public Vector2 mousePosition;
        public Vector2 delta;

        public Event()
        {
        }

        public Event(Event other)
        {
            type = other.type;
            rawType = other.rawType;
            button = other.button;
            keyCode = other.keyCode;
            character = other.character;
            modifiers = other.modifiers;
            mousePosition = other.mousePosition;
            delta = other.delta;
        }

        public bool isMouse
        {
            get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; }
        }

        public void Use()
        {
            type = EventType.Used;
        }
    }
}
