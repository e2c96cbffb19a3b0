/*
 * Turns one text line into an action on the running scene: simulated keys, mouse, touches and
 * pointer events, clicks, typing, reflective method calls, prefs, network state, scene loads and
 * object dumps. Input commands set a value on Input, run frames through Host.Frame, and then clear
 * the value, so the game sees each press for a known number of frames. Objects are looked up by
 * name among active ones. Bad or missing words make a parse or lookup throw out of Execute to its
 * caller.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The command reader: one command a line, as the README lists them. Output goes to Console.Out.
public static class Commands
{
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static void Execute(string line)
    {
        line = line.Trim();
        // RemoveEmptyEntries keeps runs of spaces from making empty words; a blank line gives none
        // and does nothing.
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            return;

        switch (a[0])
        {
            case "frames":
                Frames(a.Length > 1 ? int.Parse(a[1]) : 1);
                break;
            case "key":
                // Case is ignored. For "key Space 3" the key is held for three frames and
                // released, then one more frame runs so the release is seen.
                KeyCode key = Enum.Parse<KeyCode>(a[1], true);
                Input.SetKey(key, true);
                Frames(a.Length > 2 ? int.Parse(a[2]) : 1);
                Input.SetKey(key, false);
                Frames(1);
                break;
            case "mouse":
                // No frame runs for the move itself. A fourth word is an offset from Mouse0, so 1
                // presses Mouse1 for one frame; no frame follows the release.
                Input.mousePosition = new Vector3(F(a[1]), F(a[2]), 0);
                if (a.Length > 3)
                {
                    KeyCode button = KeyCode.Mouse0 + int.Parse(a[3]);
                    Input.SetKey(button, true);
                    Frames(1);
                    Input.SetKey(button, false);
                }
                break;
            case "touch":
                // Five words give a Moved touch whose delta is the last two numbers; three or four
                // words give a Began touch at the point.
                bool moved = a.Length > 4;
                Touches(Finger(0, F(a[1]), F(a[2]), moved ? F(a[3]) : 0, moved ? F(a[4]) : 0, moved));
                break;
            case "pinch":
                Vector2 p1 = new Vector2(F(a[1]), F(a[2]));
                Vector2 p2 = new Vector2(F(a[3]), F(a[4]));
                // half is the unit direction from the first point to the second, scaled to half
                // the spread. For (0,0), (10,0) and spread 4, half is (2,0): finger 0 ends at
                // (-2,0) after moving (-2,0), finger 1 at (12,0) after moving (2,0), so the gap
                // grows from 10 to 14.
                Vector2 half = (p2 - p1).normalized * (F(a[5]) / 2);
                Touches(Finger(0, p1.x - half.x, p1.y - half.y, -half.x, -half.y, true),
                        Finger(1, p2.x + half.x, p2.y + half.y, half.x, half.y, true));
                break;
            case "pointer":
                Pointer(Find(a[1], 0), a[2], new Vector2(F(a[3]), F(a[4])));
                break;
            case "click":
                // A third word picks among same-named objects, counting from 0. The listeners run
                // at once, with no frame.
                GameObject clicked = Find(a[1], a.Length > 2 ? int.Parse(a[2]) : 0);
                if (Reachable(clicked))
                    clicked.GetComponent<Button>().onClick.Invoke();
                break;
            case "type":
                GameObject typed = Find(a[1], 0);
                if (Reachable(typed))
                    typed.GetComponent<InputField>().text = Rest(line, 2);
                break;
            case "call":
                Call(Find(a[1], 0), a[2], a.Skip(3).ToArray());
                break;
            case "pref":
                string value = Rest(line, 2);
                // "pref lives 3" stores an int; "pref title my level" stores the string "my
                // level".
                if (int.TryParse(value, out int number))
                    PlayerPrefs.SetInt(a[1], number);
                else
                    PlayerPrefs.SetString(a[1], value);
                break;
            case "offline":
                Application.internetReachability = NetworkReachability.NotReachable;
                break;
            case "online":
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "scene":
                SceneManager.LoadScene(a[1]);
                break;
            case "dump":
                // With no second word every active object is printed; with one, only objects of
                // exactly that name.
                foreach (GameObject go in ActiveObjects().Where(g => a.Length < 2 || g.name == a[1]))
                    Console.WriteLine(Describe(go));
                break;
            default:
                Console.WriteLine("Unknown command: " + a[0]);
                break;
        }
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Host.Frame();
    }

    static float F(string s)
    {
        return float.Parse(s, inv);
    }

    // The text after the first n words of the line.
    static string Rest(string line, int n)
    {
        // Splits on single spaces into at most n+1 parts, so the last part keeps the rest whole:
        // "type Box a b" with n 2 gives "a b"; fewer words give an empty string.
        string[] parts = line.Split(' ', n + 1);
        return parts.Length > n ? parts[n] : string.Empty;
    }

    static Touch Finger(int id, float x, float y, float dx, float dy, bool moved)
    {
        Touch t = new Touch();
        t.fingerId = id;
        t.position = new Vector2(x, y);
        t.deltaPosition = new Vector2(dx, dy);
        t.phase = moved ? TouchPhase.Moved : TouchPhase.Began;
        return t;
    }

    // The fingers are down for one frame, then lifted.
    static void Touches(params Touch[] touches)
    {
        Input.SetTouches(touches);
        Frames(1);
        Input.SetTouches();
    }

    static GameObject[] ActiveObjects()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Distinct().ToArray();
    }

    static GameObject Find(string name, int index)
    {
        // Matches keep ActiveObjects order, so index 1 is the second active object with that name;
        // an index past the end throws, and the message shows the index only when it is above 0.
        GameObject[] found = ActiveObjects().Where(g => g.name == name).ToArray();
        if (index >= found.Length)
            throw new ArgumentException("no active object " + name + (index > 0 ? " [" + index + "]" : string.Empty));
        return found[index];
    }

    // A player reaches an object only when no CanvasGroup on it or above it has raycasts off (hidden or still fading in).
    static bool Reachable(GameObject go)
    {
        // Walks from the object itself up through every parent, so one hidden ancestor panel
        // blocks all of its children.
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group && !group.blocksRaycasts)
            {
                Console.WriteLine(go.name + " can't be reached now");
                return false;
            }
        }
        return true;
    }

    static void Pointer(GameObject go, string kind, Vector2 position)
    {
        // Handlers are called directly on this object's own components; none on its parents or
        // children receive the event.
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = position;
        data.pointerId = 0;
        if (kind == "down")
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
                h.OnPointerDown(data);
        else if (kind == "drag")
            foreach (IDragHandler h in go.GetComponents<IDragHandler>())
                h.OnDrag(data);
        else if (kind == "up")
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
                h.OnPointerUp(data);
        else
            throw new ArgumentException("pointer event is down, drag or up");
    }

    static void Call(GameObject go, string methodName, string[] args)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            // Components are tried in GetComponents order, and the first public instance method
            // with this name and argument count wins; generic methods are skipped because their
            // type arguments can't be given.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == methodName && !x.IsGenericMethodDefinition && x.GetParameters().Length == args.Length);
            if (m == null)
                continue;

            ParameterInfo[] ps = m.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                Type t = ps[i].ParameterType;
                // Enums parse by name ignoring case; other types go through Convert.ChangeType, so
                // "2.5" becomes 2.5 for a float parameter.
                values[i] = t.IsEnum ? Enum.Parse(t, args[i], true) : Convert.ChangeType(args[i], t, inv);
            }

            // DoNotWrapExceptions lets the method's own exception reach the caller instead of a
            // TargetInvocationException, so the reported type name is the real one.
            object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, values, inv);
            if (m.ReturnType == typeof(void))
                return;
            // A string is an IEnumerable of chars, so it is excluded and printed whole; other
            // sequences print one line per item, then a count such as "3 items".
            if (result is IEnumerable list && !(result is string))
            {
                int n = 0;
                foreach (object item in list)
                {
                    Console.WriteLine(Value(item));
                    n++;
                }
                Console.WriteLine(n + " items");
            }
            else
            {
                Console.WriteLine(Value(result));
            }
            return;
        }
        throw new ArgumentException("no public method " + methodName + " with " + args.Length + " arguments on " + go.name);
    }

    // A value as text: a plain value as itself, an object as its public fields.
    static string Value(object v)
    {
        if (v == null)
            return "null";
        Type t = v.GetType();
        if (t.IsPrimitive || v is string || t.IsEnum || v is decimal)
            return Convert.ToString(v, inv);
        // Objects print their public instance fields, so fields a=1 and b=2 give "a=1 b=2"; with
        // no such fields ToString is used.
        FieldInfo[] fields = t.GetFields(BindingFlags.Public | BindingFlags.Instance);
        if (fields.Length == 0)
            return v.ToString();
        return string.Join(" ", fields.Select(f => f.Name + "=" + Convert.ToString(f.GetValue(v), inv)));
    }

    static string Describe(GameObject go)
    {
        Vector3 p = go.transform.position;
        // Numbers use "0.##", so 2 prints "2", 1.5 prints "1.5" and 1.234 prints "1.23"; the text,
        // input, slider and alpha parts appear only when that component exists.
        string s = go.name + " tag=" + go.tag + " pos=(" + p.x.ToString("0.##", inv) + "," + p.y.ToString("0.##", inv) + "," + p.z.ToString("0.##", inv) + ")";
        Text text = go.GetComponent<Text>();
        if (text)
            s += " text=\"" + text.text + "\"";
        InputField input = go.GetComponent<InputField>();
        if (input)
            s += " input=\"" + input.text + "\"";
        Slider slider = go.GetComponent<Slider>();
        if (slider)
            s += " slider=" + slider.value.ToString("0.##", inv);
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group)
            s += " alpha=" + group.alpha.ToString("0.##", inv);
        return s;
    }
}
