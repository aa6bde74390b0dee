// Plays Unity's part at run time: runs the frames, passes on the player's input and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Main.Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the scene that SceneBuilder builds through EngineLoop and reads the result back as text.
/// No command reads the screen except show. Click, drag and pause/resume end by advancing one or
/// more frames, so the scene's reaction is visible to the next show.
/// </summary>
public class Host
{
    /// <summary>
    /// Each segment between two drag points is spread over this many frames. Dragging from 0,0 to
    /// 80,0 moves the mouse 10 units per frame: 10, 20, and so on up to 80.
    /// </summary>
    const int FramesPerMove = 8;
    readonly TextWriter output;

    /// <summary>
    /// The scene is built from dataDir and then one frame is run, so the scene has already been
    /// through a frame when the first command is read.
    /// </summary>
    public Host(string dataDir, TextWriter output)
    {
        this.output = output;
        SceneBuilder.Build(dataDir);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Returns false only for quit, which ends Program's read loop. A blank line is ignored. A bad
    /// argument or an unknown verb prints a message, leaves the scene untouched and still returns
    /// true.
    /// </summary>
    public bool Execute(string line)
    {
        // The count of 2 keeps everything after the first word together as one argument. For "drag
        // 10,20 30,40" the verb is "drag" and the argument is "10,20 30,40", and a click name can
        // contain spaces.
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return true;
        }
        var arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "show":
                Show();
                break;
            case "click":
                if (!Click(arg))
                {
                    output.WriteLine("no active object named " + arg);
                }
                break;
            case "drag":
                // Each space-separated token must be X,Y. A single bad token becomes null and
                // rejects the whole command.
                var points = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToArray();
                // The empty check matters because Drag reads points[0] without testing the length.
                if (points.Length == 0 || points.Contains(null))
                {
                    output.WriteLine("drag needs positions X,Y: " + arg);
                    break;
                }
                Drag(points.Select(point => point.Value).ToArray());
                break;
            case "wait":
                float seconds;
                if (!TryNumber(arg, out seconds))
                {
                    output.WriteLine("wait needs a number of seconds: " + arg);
                    break;
                }
                EngineLoop.Run(seconds);
                break;
            case "pause":
            case "resume":
                // Pause sends true and resume sends false. A frame is then run so the scene
                // handles the message.
                EngineLoop.SendApplicationPause(parts[0] == "pause");
                EngineLoop.Frame();
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + parts[0]);
                break;
        }
        return true;
    }

    /// <summary>
    /// Program calls this after its loop ends, whether by quit or by the end of input.
    /// </summary>
    public void Quit()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// "12.5,-3" gives (12.5, -3). "12", "a,b" and "1,2,3" all give null.
    /// </summary>
    static Vector2? ParsePoint(string text)
    {
        var xy = text.Split(',');
        float x, y;
        return xy.Length == 2 && TryNumber(xy[0], out x) && TryNumber(xy[1], out y) ? new Vector2(x, y) : (Vector2?)null;
    }

    /// <summary>
    /// Uses the invariant culture so "0.5" parses the same on every machine.
    /// </summary>
    static bool TryNumber(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Prints at most two decimals and drops trailing zeros: 3 gives "3" and 2.456 gives "2.46".
    /// </summary>
    static string Number(float value)
    {
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Walks the hierarchy depth-first with an explicit stack. The roots are reversed and the
    /// children are pushed last-to-first, so each object comes before its children and the first
    /// child comes before the second. An object that is inactive itself hides its whole subtree,
    /// because its children are never pushed.
    /// </summary>
    public static IEnumerable<GameObject> ActiveObjects()
    {
        var stack = new Stack<Transform>(EngineLoop.SceneRoots.Where(go => go.activeSelf).Select(go => go.transform).Reverse());
        while (stack.Count > 0)
        {
            var transform = stack.Pop();
            yield return transform.gameObject;
            for (var i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    stack.Push(child);
                }
            }
        }
    }

    /// <summary>
    /// A child "OK" under "Panel" under "Root" gives "Root/Panel/OK".
    /// </summary>
    public static string PathOf(GameObject go)
    {
        var path = go.name;
        for (var parent = go.transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }

    // The active object of that name or name path; else the button that shows that text.
    public static GameObject Find(string nameOrPath)
    {
        // Name matches are tried first: the bare name, a path suffix after a slash, or the full
        // path. "Panel/OK" matches "Root/Panel/OK", but "nel/OK" does not. Only when nothing
        // matches by name is a button looked up by an active label's text. Both searches take the
        // last match in hierarchy order, and the result is null if neither finds one.
        return ActiveObjects().LastOrDefault(go => go.name == nameOrPath || PathOf(go).EndsWith("/" + nameOrPath) || PathOf(go) == nameOrPath)
            ?? ActiveObjects().LastOrDefault(go => go.GetComponent<Button>() != null
                && go.GetComponentsInChildren<Text>().Any(text => text.gameObject.activeInHierarchy && text.text == nameOrPath));
    }

    public string Screen()
    {
        var writer = new StringWriter();
        foreach (var go in ActiveObjects())
        {
            // GetComponentInParent also finds a component on the object itself, hence the != go
            // test. Objects inside a point or a line are skipped so that their owner's single line
            // stands for them.
            if (go.GetComponentInParent<PointController>() is PointController point && point.gameObject != go
                || go.GetComponentInParent<LineController>() is LineController line && line.gameObject != go)
            {
                continue;
            }
            if (go.GetComponent<PointController>() is PointController pointController)
            {
                var position = pointController.pointInfo.position;
                // routeNumbers 2 and 5 print as "point 10,20 hint 2,5". Without route numbers,
                // nothing follows the position.
                var hints = pointController.routeNumbers.Count > 0 ? " hint " + string.Join(",", pointController.routeNumbers) : string.Empty;
                writer.WriteLine("point " + Number(position.x) + "," + Number(position.y) + hints);
                continue;
            }
            if (go.GetComponent<LineController>() is LineController lineController)
            {
                var info = lineController.lineInfo;
                var type = info.type == Main.Data.LineInfo.Type.Normal ? string.Empty : " " + info.type;
                writer.WriteLine("line " + Number(info.beginPosition.x) + "," + Number(info.beginPosition.y) + "-" + Number(info.endPosition.x) + "," + Number(info.endPosition.y) + type + " drawn " + lineController.drawLineCount);
                continue;
            }
            var text = go.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                // Line breaks become " / " so each text stays on one output line.
                writer.WriteLine(PathOf(go) + ": " + text.text.Replace("\n", " / ").Replace("\r", string.Empty));
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                writer.WriteLine(PathOf(go) + (button.interactable ? " [button]" : " [button, disabled]"));
            }
        }
        return writer.ToString();
    }

    public void Show()
    {
        output.Write(Screen());
    }

    /// <summary>
    /// The click event goes only to the found object, followed by one frame. When nothing is found,
    /// the method returns false and no frame runs.
    /// </summary>
    public bool Click(string nameOrPath)
    {
        var go = Find(nameOrPath);
        if (go == null)
        {
            return false;
        }
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        EngineLoop.Frame();
        return true;
    }

    /// <summary>
    /// Points are offsets from the position of pointsRootObject. The mouse is pressed at the first
    /// point, moved through each segment over FramesPerMove frames, and released at the last point
    /// with one more frame. With a single point, this is just a press, a frame, a release and a
    /// frame.
    /// </summary>
    public void Drag(params Vector2[] points)
    {
        var origin = SceneData.GameRootController.pointsRootObject.transform.position;
        Func<Vector2, Vector3> toScreen = p => origin + new Vector3(p.x, p.y, 0);
        Input.SetMouse(toScreen(points[0]), true);
        // The drag handler is chosen once, at the first point, and receives every move even after
        // the pointer leaves it.
        var handler = DragHandlerAt(toScreen(points[0]));
        var eventData = new PointerEventData(null) { position = toScreen(points[0]) };
        if (handler != null)
        {
            handler.OnDrag(eventData);
        }
        EngineLoop.Frame();
        for (var i = 1; i < points.Length; i++)
        {
            for (var frame = 1; frame <= FramesPerMove; frame++)
            {
                // Counting from 1 skips the segment's start, which was already sent, and the last
                // step lands exactly on points[i].
                var screen = toScreen(Vector2.Lerp(points[i - 1], points[i], (float)frame / FramesPerMove));
                Input.SetMouse(screen, true);
                eventData.position = screen;
                if (handler != null)
                {
                    handler.OnDrag(eventData);
                }
                EngineLoop.Frame();
            }
        }
        Input.SetMouse(toScreen(points[points.Length - 1]), false);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Takes the last active raycast target whose rectangle holds the point. It then walks up from
    /// that object through its parents and returns the first behaviour that implements
    /// IDragHandler. Returns null when nothing is hit or no handler is found on the way up.
    /// </summary>
    static IDragHandler DragHandlerAt(Vector3 screen)
    {
        var hit = ActiveObjects().LastOrDefault(go =>
        {
            var graphic = go.GetComponent<Graphic>();
            return graphic != null && graphic.raycastTarget
                && RectTransformUtility.RectangleContainsScreenPoint(go.transform as RectTransform, screen, null);
        });
        for (var transform = hit != null ? hit.transform : null; transform != null; transform = transform.parent)
        {
            var handler = transform.GetComponents<MonoBehaviour>().OfType<IDragHandler>().FirstOrDefault();
            if (handler != null)
            {
                return handler;
            }
        }
        return null;
    }
}
