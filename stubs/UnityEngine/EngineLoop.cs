// Stand-in only: the engine's own frame loop, which has no public API in the real engine. It runs
// the input script (`frames N`, `move X Y`, `click X Y`, `rclick X Y`, `key NAME`, `type TEXT`,
// `screen`, `quit`), drives every script's Start/Update/OnGUI/OnPostRender frame after frame, and
// keeps the text view of the screen that `screen` prints.
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private struct ShownText
        {
            public int X;
            public int Y;
            public string Text;
        }

        private static List<ShownText> textsThisFrame = new List<ShownText>();
        private static List<ShownText> textsLastFrame = new List<ShownText>();
        private static readonly Dictionary<string, MethodInfo> messageMethods = new Dictionary<string, MethodInfo>();
        private static float mouseX;
        private static float mouseY;

        /// <summary>
        /// Runs the script one line at a time until `quit`, its end, or Application.Quit, writing what
        /// `screen` shows to Output. At the script's end the game stays as it is, so a later call goes
        /// on from there; `quit` and Application.Quit send OnApplicationQuit once, and any later call
        /// then does nothing. Input commands run the frames they need: `move` one frame,
        /// `click`/`rclick` a frame with the button down and one with it up, `key` a frame with the key
        /// down (a KeyDown GUI event carrying the key and its character) and one with it released,
        /// `type` one frame with each character as a KeyDown GUI event (no key code). X and Y are
        /// pixels from the top left. Blank lines and lines starting with # are skipped.
        /// </summary>
        public static void Run(TextReader script, TextWriter output)
        {
            if (Application.quitRequested)
                return;
            // The scene's sound object, which the game clones for its sound slots.
            if (GameObject.Find("audio") == null)
                new GameObject("audio").AddComponent<AudioSource>();

            string line;
            while (!Application.quitRequested && (line = script.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                try
                {
                    RunCommand(line, output);
                }
                catch (System.Exception e) when (e is System.FormatException || e is System.ArgumentException || e is System.IndexOutOfRangeException)
                {
                    System.Console.Error.WriteLine("Bad script line: " + line);
                }
            }
            if (Application.quitRequested)
            {
                foreach (MonoBehaviour behaviour in ActiveBehaviours())
                    Send(behaviour, "OnApplicationQuit");
            }
            output.Flush();
        }

        private static void RunCommand(string line, TextWriter output)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1);
            string[] args = argument.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "frames":
                    int count = int.Parse(args[0]);
                    for (int i = 0; i < count && !Application.quitRequested; i++)
                        Frame(null);
                    break;
                case "move":
                    MoveMouse(args);
                    Frame(null);
                    break;
                case "click":
                case "rclick":
                    MoveMouse(args);
                    Click(command == "click" ? 0 : 1);
                    break;
                case "key":
                    PressKey((KeyCode)System.Enum.Parse(typeof(KeyCode), args[0], true));
                    break;
                case "type":
                    TypeText(argument);
                    break;
                case "screen":
                    PrintScreen(output);
                    break;
                case "quit":
                    Application.quitRequested = true;
                    break;
                default:
                    System.Console.Error.WriteLine("Unknown script command: " + line);
                    break;
            }
        }

        private static void MoveMouse(string[] args)
        {
            mouseX = float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture);
            mouseY = float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void Click(int button)
        {
            KeyCode key = KeyCode.Mouse0 + button;
            Input.held.Add(key);
            Input.down.Add(key);
            Frame(new List<Event> { MouseEvent(EventType.MouseDown, button) });
            Input.held.Remove(key);
            Frame(new List<Event> { MouseEvent(EventType.MouseUp, button) });
        }

        private static Event MouseEvent(EventType type, int button)
        {
            Event e = new Event();
            e.type = type;
            e.button = button;
            return e;
        }

        private static void PressKey(KeyCode key)
        {
            char character = KeyCharacter(key);
            Input.held.Add(key);
            Input.down.Add(key);
            Event e = new Event();
            e.type = EventType.KeyDown;
            e.keyCode = key;
            e.character = character;
            Frame(new List<Event> { e });
            Input.held.Remove(key);
            Frame(null);
        }

        /// <summary>
        /// The character a key types: lower-case letters, digits, space, and the control characters
        /// of Return, Tab and Backspace; other keys type nothing.
        /// </summary>
        private static char KeyCharacter(KeyCode key)
        {
            if ((key >= KeyCode.A && key <= KeyCode.Z) || (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) || key == KeyCode.Space)
                return (char)key;
            switch (key)
            {
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    return '\n';
                case KeyCode.Tab:
                    return '\t';
                case KeyCode.Backspace:
                    return '\b';
                default:
                    return '\0';
            }
        }

        private static void TypeText(string text)
        {
            List<Event> events = new List<Event>();
            foreach (char c in text)
            {
                Event e = new Event();
                e.type = EventType.KeyDown;
                e.character = c;
                events.Add(e);
            }
            Frame(events);
        }

        /// <summary>
        /// One frame: advance Time; Start (first time) and Update on every enabled script, then its
        /// coroutines; OnGUI for Layout, each queued event, then Repaint; OnPostRender on the camera's
        /// scripts. Input set for this frame is cleared afterwards.
        /// </summary>
        private static void Frame(List<Event> events)
        {
            Time.frameCount++;
            Time.time = (Time.frameCount - 1) * Time.Step;
            Input.mousePosition = new Vector3(mouseX, Screen.height - mouseY, 0f);
            textsThisFrame = new List<ShownText>();

            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                if (behaviour.started)
                    Send(behaviour, "Update");
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (coroutine.startFrame != Time.frameCount && !coroutine.Step())
                        behaviour.coroutines.Remove(coroutine);
                }
            }

            List<Event> guiEvents = new List<Event>();
            guiEvents.Add(new Event { type = EventType.Layout });
            if (events != null)
                guiEvents.AddRange(events);
            guiEvents.Add(new Event { type = EventType.Repaint });
            foreach (Event e in guiEvents)
            {
                e.rawType = e.type;
                e.mousePosition = new Vector2(mouseX, mouseY);
                foreach (MonoBehaviour behaviour in ActiveBehaviours())
                {
                    Event.current = e;
                    if (behaviour.started)
                        Send(behaviour, "OnGUI");
                }
            }
            // As in the engine, there is no current event outside OnGUI.
            Event.current = null;

            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                Camera camera = behaviour.gameObject.camera;
                if (camera != null && camera.enabled && behaviour.started)
                    Send(behaviour, "OnPostRender");
            }

            textsLastFrame = textsThisFrame;
            Input.down.Clear();
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.all.ToArray())
            {
                foreach (Component c in go.components)
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null && behaviour.enabled && !behaviour.destroyed)
                        result.Add(behaviour);
                }
            }
            return result;
        }

        /// <summary>
        /// Calls the script's parameterless method of that name, if it has one (public or not). An
        /// exception is logged, as the engine does, and the loop goes on.
        /// </summary>
        internal static void Send(MonoBehaviour behaviour, string methodName)
        {
            System.Type type = behaviour.GetType();
            string key = type.FullName + ":" + methodName;
            MethodInfo method;
            if (!messageMethods.TryGetValue(key, out method))
            {
                for (System.Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                messageMethods[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// The engine fills a new script's public GUIStyle and GUISkin fields from the scene; here
        /// each empty one gets a default style or skin.
        /// </summary>
        internal static void FillSerializedFields(MonoBehaviour behaviour)
        {
            foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.GetValue(behaviour) != null)
                    continue;
                if (field.FieldType == typeof(GUIStyle))
                    field.SetValue(behaviour, new GUIStyle());
                else if (field.FieldType == typeof(GUISkin))
                    field.SetValue(behaviour, new GUISkin());
            }
        }

        /// <summary>
        /// Called by Graphics.DrawMesh*: a mesh carrying text lines adds them to this frame's screen,
        /// at the draw position (Y from the bottom, as drawn) turned into pixels from the top left.
        /// </summary>
        internal static void RecordText(Mesh mesh, float x, float yFromBottom)
        {
            if (mesh == null || mesh.textLines == null)
                return;
            for (int i = 0; i < mesh.textLines.Length; i++)
            {
                if (mesh.textLines[i].Trim().Length == 0)
                    continue;
                ShownText shown = new ShownText();
                shown.X = Mathf.RoundToInt(x + mesh.textLineX[i]);
                shown.Y = Mathf.RoundToInt(Screen.height - yFromBottom + mesh.textLineY[i]);
                shown.Text = mesh.textLines[i];
                if (!textsThisFrame.Contains(shown))
                    textsThisFrame.Add(shown);
            }
        }

        /// <summary>
        /// Every text of the last frame, top to bottom then left to right, one `x,y: text` a line.
        /// </summary>
        private static void PrintScreen(TextWriter output)
        {
            List<ShownText> sorted = new List<ShownText>(textsLastFrame);
            sorted.Sort(delegate(ShownText a, ShownText b)
            {
                if (a.Y != b.Y)
                    return a.Y.CompareTo(b.Y);
                if (a.X != b.X)
                    return a.X.CompareTo(b.X);
                return string.CompareOrdinal(a.Text, b.Text);
            });
            foreach (ShownText shown in sorted)
                output.WriteLine(shown.X + "," + shown.Y + ": " + shown.Text);
            output.Flush();
        }
    }
}
