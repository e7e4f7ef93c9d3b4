// Plain stand-in for Unity's API (no engine, no rendering): the frame loop and the input, as a person at the screen
// would give it, one line at a time. The host's entry; nothing in the game calls it.
// Input lines: click <label>, shift-click <label> (LeftShift held), hover <label> (`\n` in a label for a line break),
// drag <from> to <to>, slide <slider> <value>, key <KeyCode>, type <text>, wait <frames>, screen. A label that several
// active objects share is told apart by its place among them: "<label> #2". A map object (a 2D collider or sprite
// outside the UI layer) is pointed at through the camera that shows it: the pointer stays there and a click presses the
// left mouse button for the frame. `screen` prints the active objects that show something, indented two spaces a level:
// "[Button] label", "[Button, disabled] label", "[InputField] name: text", "[Slider] name value", "Text: text", a map
// object lying on another ("[Map] German Squad #2 on Hex 2,3 OpenGround"), an object that takes pointer events and shows
// no label by its name ("[Click, Drag, Drop] name #2 (what it holds)"), or the name of an object above them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float deltaTime = 1f / 30f;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float at, rate;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static bool quit;
        static GameObject hovered;
        // the pointer on the screen; while it is over the UI (which has no place on the screen here) it is off the screen
        static readonly Vector3 offScreen = new Vector3(-1f, -1f, 0f);
        internal static Vector3 mousePosition = offScreen;
        // the mouse buttons pressed in this frame (a click presses and releases within one frame)
        internal static readonly HashSet<int> buttonsDown = new HashSet<int>();
        // the pointer is over the object clicked during the frame of the click (EventSystem.IsPointerOverGameObject)
        internal static bool pointerOverObject;
        static InputField selected;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static TextWriter Out = Console.Out;

        // Reads input line by line; each line is acted on, then one frame runs. Ends at end of input or Application.Quit().
        public static void Run(TextReader input)
        {
            string line;
            while (!quit && (line = input.ReadLine()) != null) Execute(line);
        }

        // Acts on one input line, then runs one frame (the very first frame runs before it, as a person sees the screen
        // only once it is drawn).
        public static void Execute(string line)
        {
            if (Time.frameCount == 0) Frame();
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "": break;
                case "click": Click(arg.Replace("\\n", "\n")); break;
                case "shift-click":
                    keysDown.Add(KeyCode.LeftShift);
                    Click(arg.Replace("\\n", "\n"));
                    break;
                case "drag":
                    string[] ends = arg.Replace("\\n", "\n").Split(new[] { " to " }, 2, StringSplitOptions.None);
                    if (ends.Length == 2) Drag(ends[0].Trim(), ends[1].Trim());
                    else Out.WriteLine("drag <from> to <to>: " + arg);
                    break;
                case "slide":
                    int space = arg.LastIndexOf(' ');
                    if (space < 0 || !float.TryParse(arg.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value)) Out.WriteLine("slide <slider> <value>: " + arg);
                    else Slide(arg.Substring(0, space).Trim(), value);
                    break;
                case "hover": Hover(arg.Replace("\\n", "\n")); break;
                case "key":
                    if (Enum.TryParse(arg, out KeyCode key)) keysDown.Add(key);
                    else Out.WriteLine("no such key: " + arg);
                    break;
                case "type": TypeText(arg); break;
                case "wait":
                    if (!int.TryParse(arg, out int frames)) Out.WriteLine("not a number of frames: " + arg);
                    for (int i = 1; i < frames; i++) Frame();
                    break;
                case "screen": Out.Write(ScreenText()); break;
                default: Out.WriteLine("unknown input: " + line); break;
            }
            Frame();
        }

        // One frame: Start of new components, Update, due invokes, coroutines, LateUpdate, then the destroys.
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += deltaTime;
            for (bool any = true; any; )
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && mb.awoken && IsLive(mb))
                    {
                        mb.started = any = true;
                        Call(mb, "Start");
                    }
                }
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && IsLive(mb)) Call(mb, "Update");
            }
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i) || !IsLive(i.owner)) continue;
                i.at += i.rate;
                if (i.rate <= 0) invokes.Remove(i);
                Call(i.owner, i.method);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.startFrame < Time.frameCount && c.resumeAt <= Time.time && coroutines.Contains(c)) Guard(c.Step);
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && IsLive(mb)) Call(mb, "LateUpdate");
            }
            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (!o.destroyed) DestroyNow(o);
            }
            keysUp.Clear();
            keysUp.UnionWith(keysDown);
            keysDown.Clear();
            buttonsDown.Clear();
            pointerOverObject = false;
        }

        // Drops every object and all static state (Out stays as it is).
        public static void Reset()
        {
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            keysDown.Clear();
            keysUp.Clear();
            quit = false;
            hovered = null;
            mousePosition = offScreen;
            buttonsDown.Clear();
            pointerOverObject = false;
            selected = null;
            Time.time = 0f;
            Time.frameCount = 0;
            Random.seed = 0;
            Resources.loaded.Clear();
        }

        // Calls a named method (any visibility) on every live MonoBehaviour of all objects, as messages are sent.
        internal static void Broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (IsLive(mb)) Call(mb, methodName, args);
            }
        }

        // Calls a named method on every MonoBehaviour of one object.
        internal static void SendMessage(GameObject go, string methodName, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Call(mb, methodName, args);
            }
        }

        internal static bool IsLive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        // Calls the instance method of that name and argument count if the type has one (found by reflection, cached
        // per type); an exception is reported on Out and the frame goes on, as in Unity.
        internal static void Call(object target, string name, params object[] args)
        {
            (Type, string, int) k = (target.GetType(), name, args.Length);
            if (!methods.TryGetValue(k, out MethodInfo m))
            {
                for (Type t = k.Item1; t != null && m == null; t = t.BaseType)
                {
                    foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (c.Name == name && c.GetParameters().Length == args.Length) m = c;
                    }
                }
                methods[k] = m;
            }
            if (m != null) Guard(() => m.Invoke(target, args));
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Out.WriteLine("Exception: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (IsLive(mb)) Call(mb, "OnEnable");
        }

        // The object has become active in the hierarchy: its components (and its active children's) wake or are enabled.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!mb.awoken) Awaken(mb);
                else if (mb.enabled) Call(mb, "OnEnable");
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.activeSelf) Activate(t.gameObject);
            }
        }

        // The object is no longer active in the hierarchy: its components are disabled and their coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.awoken || mb.destroyed) continue;
                if (mb.enabled) Call(mb, "OnDisable");
                coroutines.RemoveAll(co => co.owner == mb);
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.activeSelf) Deactivate(t.gameObject);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                go.transform.AttachTo(null);
                roots.Remove(go.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && IsLive(mb) && mb.awoken) Call(mb, "OnDisable");
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            foreach (Component c in go.components) Forget(c);
            go.destroyed = true;
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                coroutines.RemoveAll(co => co.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
        }

        // The stand-in's own components (Text, Camera, ...) are added on lookup when missing; the game's are not.
        internal static bool IsStandIn(Type type)
        {
            return type.Assembly == typeof(Engine).Assembly && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
        }

        internal static T FindInChildren<T>(Transform t)
        {
            foreach (Component c in t.gameObject.components)
            {
                if (c is T found && !c.destroyed) return found;
            }
            foreach (Transform child in t.children)
            {
                T found = FindInChildren<T>(child);
                if (found != null) return found;
            }
            return default(T);
        }

        internal static List<Transform> AllTransforms()
        {
            List<Transform> all = new List<Transform>();
            foreach (Transform r in roots.ToArray()) AddTree(r, all);
            return all;
        }

        static void AddTree(Transform t, List<Transform> all)
        {
            if (t.destroyed) return;
            all.Add(t);
            foreach (Transform c in t.children) AddTree(c, all);
        }

        internal static bool EndsWithPath(Transform t, string[] parts, bool rooted)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i]) return false;
            }
            return !rooted || t == null;
        }

        // the active objects, kept while `screen` prints them
        static List<GameObject> active;

        static List<GameObject> ActiveObjects()
        {
            return active ?? AllTransforms().ConvertAll(t => t.gameObject).FindAll(g => g.activeInHierarchy);
        }

        static string Label(GameObject go)
        {
            Text text = FindInChildren<Text>(go.transform);
            return text == null || text.text == null ? "" : text.text;
        }

        // The object a person would point at: the last active, interactable Button showing that label (spaces around
        // it are not seen: "Select Scenario " is clicked as "Select Scenario"), else the last active object of that name.
        // The pointer enters a disabled button too (its tooltip tells why it is disabled).
        static GameObject Target(string label, bool disabledToo = false)
        {
            GameObject byLabel = null, byName = null;
            foreach (GameObject go in ActiveObjects())
            {
                Button b = FindInChildren<Button>(go.transform);
                if (b != null && b.gameObject == go && (b.interactable && b.enabled || disabledToo) && Label(go).Trim() == label) byLabel = go;
                if (go.name == label) byName = go;
            }
            if (byLabel != null || byName != null) return byLabel ?? byName;
            int hash = label.LastIndexOf(" #");
            if (hash < 0 || !int.TryParse(label.Substring(hash + 2), out int place)) return null;
            List<GameObject> named = Named(label.Substring(0, hash));
            return place >= 1 && place <= named.Count ? named[place - 1] : null;
        }

        // The active objects whose button shows that label or that have that name, in the order of the hierarchy.
        static List<GameObject> Named(string label)
        {
            return ActiveObjects().FindAll(go => go.name == label || go.components.Exists(c => c is Button) && Label(go).Trim() == label);
        }

        // The name to point at an object by: its name, and its place among the objects of that label where several share it.
        static string Place(GameObject go)
        {
            List<GameObject> named = Named(go.name);
            return go.name + (named.Count > 1 ? " #" + (named.IndexOf(go) + 1) : "");
        }

        // The components of the object (none for no object) that handle an event of type T.
        static List<T> Handlers<T>(GameObject go)
        {
            List<T> handlers = new List<T>();
            foreach (Component c in go == null ? new List<Component>() : new List<Component>(go.components))
            {
                if (c is T h) handlers.Add(h);
            }
            return handlers;
        }

        // A map object (a 2D collider or sprite outside the UI layer, 5): the pointer goes to a point of it that no
        // collider nearer the camera covers, on the screen through the camera that shows its layer. False for UI objects.
        static bool PointAt(GameObject go)
        {
            Collider2D collider = (Collider2D)go.components.Find(c => c is Collider2D && !c.destroyed);
            if (go.layer == 5 || collider == null && !go.components.Exists(c => c is SpriteRenderer)) return false;
            Camera camera = null;
            foreach (GameObject o in ActiveObjects())
            {
                foreach (Component c in o.components)
                {
                    if (c is Camera cam && cam.enabled && (cam.cullingMask & (1 << go.layer)) != 0) camera = cam;
                }
            }
            List<Vector2> points = collider == null ? new List<Vector2>() : collider.Points();
            int free = points.FindIndex(p => ColliderAt(p, t => t.position.z < go.transform.position.z) == null);
            Vector3 point = free < 0 ? go.transform.position : (Vector3)points[free];
            mousePosition = camera == null ? offScreen : camera.WorldToScreenPoint(point);
            if (mousePosition.x < 0 || mousePosition.y < 0 || mousePosition.x > Screen.width || mousePosition.y > Screen.height)
            {
                Out.WriteLine("not on screen: " + go.name);
                mousePosition = offScreen;
            }
            pointerOverObject = false;
            return true;
        }

        // A click on an input field selects it (the next `type` lines go to it); any other click deselects it.
        static void Click(string label)
        {
            GameObject go = Target(label);
            if (go != null && PointAt(go))
            {
                buttonsDown.Add(0);
                return;
            }
            mousePosition = offScreen;
            pointerOverObject = go != null;
            selected = go == null ? null : (InputField)go.components.Find(c => c is InputField && !c.destroyed);
            if (selected != null && selected.interactable && selected.enabled) return;
            Button b = go == null ? null : FindInChildren<Button>(go.transform);
            if (b != null && b.gameObject == go)
            {
                if (b.interactable && b.enabled) Guard(b.onClick.Invoke);
                else Out.WriteLine("button is disabled: " + label);
                return;
            }
            List<IPointerClickHandler> clicked = Handlers<IPointerClickHandler>(go);
            foreach (IPointerClickHandler h in clicked) Guard(() => h.OnPointerClick(new PointerEventData()));
            if (clicked.Count == 0) Out.WriteLine("no such button: " + label.Replace("\n", "\\n"));
        }

        // Points at the object: the one pointed at before gets pointer exit, this one pointer enter.
        static void Hover(string label)
        {
            GameObject go = Target(label, true);
            bool onMap = go != null && PointAt(go);
            if (!onMap) mousePosition = offScreen;
            if (hovered != go)
            {
                foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(hovered)) Guard(() => h.OnPointerExit(new PointerEventData()));
            }
            hovered = go;
            if (onMap) return;
            List<IPointerEnterHandler> entered = Handlers<IPointerEnterHandler>(go);
            foreach (IPointerEnterHandler h in entered) Guard(() => h.OnPointerEnter(new PointerEventData()));
            if (entered.Count == 0) Out.WriteLine("nothing to hover: " + label.Replace("\n", "\\n"));
        }

        // The first active collider outside the UI layer that holds the point, of the objects that pass the test.
        static Transform ColliderAt(Vector2 p, Predicate<Transform> test)
        {
            GameObject found = ActiveObjects().Find(go => go.layer != 5
                && go.components.Exists(c => c is Collider2D col && col.enabled && !col.destroyed && test(go.transform) && col.Contains(p)));
            return found == null ? null : found.transform;
        }

        // Drags one object onto another: begin drag and drag on the first, drop on the second (or the nearest object above
        // it that takes a drop) with the first as the dragged one, end drag on the first.
        static void Drag(string from, string to)
        {
            GameObject source = Target(from), target = Target(to);
            if (source == null || target == null)
            {
                Out.WriteLine("no such object: " + (source == null ? from : to).Replace("\n", "\\n"));
                return;
            }
            mousePosition = offScreen;
            pointerOverObject = true;
            PointerEventData data = new PointerEventData();
            data.pointerDrag = source;
            foreach (IBeginDragHandler h in Handlers<IBeginDragHandler>(source)) Guard(() => h.OnBeginDrag(data));
            foreach (IDragHandler h in Handlers<IDragHandler>(source)) Guard(() => h.OnDrag(data));
            Transform drop = target.transform;
            while (drop != null && Handlers<IDropHandler>(drop.gameObject).Count == 0) drop = drop.parent;
            foreach (IDropHandler h in Handlers<IDropHandler>(drop == null ? null : drop.gameObject)) Guard(() => h.OnDrop(data));
            foreach (IEndDragHandler h in Handlers<IEndDragHandler>(source)) Guard(() => h.OnEndDrag(data));
        }

        // Moves a slider to the value, as dragging its handle does: its onValueChanged hears of the change.
        static void Slide(string label, float value)
        {
            GameObject go = Target(label);
            Slider slider = go == null ? null : (Slider)go.components.Find(c => c is Slider && !c.destroyed);
            if (slider == null || !slider.interactable || !slider.enabled)
            {
                Out.WriteLine("no such slider: " + label);
                return;
            }
            mousePosition = offScreen;
            pointerOverObject = true;
            Guard(() => slider.value = value);
        }

        // Types into the selected input field if it is still active and interactable, else into the last active,
        // interactable one, and submits it (Return is down for the frame).
        static void TypeText(string text)
        {
            InputField field = selected != null && !selected.destroyed && selected.interactable && selected.enabled && selected.gameObject.activeInHierarchy ? selected : null;
            foreach (GameObject go in field != null ? new List<GameObject>() : ActiveObjects())
            {
                foreach (Component c in go.components)
                {
                    if (c is InputField f && !f.destroyed && f.interactable && f.enabled) field = f;
                }
            }
            if (field == null)
            {
                Out.WriteLine("no input field");
                return;
            }
            field.text = text;
            Guard(() => field.onEndEdit.Invoke(text));
            keysDown.Add(KeyCode.Return);
        }

        // What is on screen: the active objects' buttons, input fields and texts, indented by hierarchy.
        static string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            active = ActiveObjects();
            foreach (Transform r in roots.ToArray())
            {
                foreach (string line in Lines(r, 0)) sb.AppendLine(line);
            }
            active = null;
            return sb.ToString();
        }

        static List<string> Lines(Transform t, int depth)
        {
            List<string> lines = new List<string>();
            GameObject go = t.gameObject;
            if (go.destroyed || !go.activeSelf) return lines;
            string indent = new string(' ', 2 * depth);
            Button b = null;
            InputField f = null;
            Text text = null;
            Slider slider = null;
            foreach (Component c in go.components)
            {
                if (c.destroyed) continue;
                if (c is Button cb) b = cb;
                if (c is InputField cf) f = cf;
                if (c is Text ct) text = ct;
                if (c is Slider cs) slider = cs;
            }
            if (b != null)
            {
                lines.Add(indent + "[Button" + (b.interactable && b.enabled ? "" : ", disabled") + "] " + Escape(Label(go) == "" ? Place(go) : Label(go)));
                return lines;
            }
            if (slider != null)
            {
                lines.Add(indent + "[Slider] " + Place(go) + " " + slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                return lines;
            }
            if (f != null)
            {
                lines.Add(indent + "[InputField] " + Place(go) + ": " + Escape(f.text));
                return lines;
            }
            // a map object that lies on a sprite farther from the camera (a counter on its hex, a hexside on its hex)
            Collider2D collider = (Collider2D)go.components.Find(c => c is Collider2D && !c.destroyed);
            List<Vector2> middle = collider == null || go.layer == 5 ? new List<Vector2>() : collider.Points();
            Transform under = middle.Count == 0 ? null : ColliderAt(middle[0], o => o.position.z > t.position.z && o.gameObject.components.Exists(c => c is SpriteRenderer));
            if (under != null)
            {
                lines.Add(indent + "[Map] " + Place(go) + " on " + under.name);
                return lines;
            }
            if (text != null && !string.IsNullOrEmpty(text.text)) lines.Add(indent + "Text: " + Escape(text.text));
            foreach (Transform c in t.children.ToArray()) lines.AddRange(Lines(c, depth + 1));
            // an object that takes pointer events and shows no label: by its name, with the pictures it holds
            List<string> events = new List<string>();
            if (Handlers<IPointerClickHandler>(go).Count > 0) events.Add("Click");
            if (Handlers<IBeginDragHandler>(go).Count > 0) events.Add("Drag");
            if (Handlers<IDropHandler>(go).Count > 0) events.Add("Drop");
            List<string> holds = events.Count > 0 ? Pictures(t) : null;
            if (events.Count > 0 && (text == null || string.IsNullOrEmpty(text.text))) lines.Insert(0, indent + "[" + string.Join(", ", events) + "] " + Place(go) + (holds.Count > 0 ? " (" + string.Join(", ", holds) + ")" : ""));
            else if (lines.Count > 0 && (text == null || string.IsNullOrEmpty(text.text))) lines.Insert(0, indent + go.name);
            return lines;
        }

        // The names of the sprites below an object, the topmost of each branch, short of the objects that take pointer events.
        static List<string> Pictures(Transform t)
        {
            List<string> names = new List<string>();
            foreach (Transform c in t.children)
            {
                if (!c.gameObject.activeSelf || Handlers<IEventSystemHandler>(c.gameObject).Count > 0) continue;
                if (c.gameObject.components.Exists(r => r is SpriteRenderer)) names.Add(c.name);
                else names.AddRange(Pictures(c));
            }
            return names;
        }

        static string Escape(string s)
        {
            return s == null ? "" : s.Replace("\n", "\\n");
        }
    }
}
