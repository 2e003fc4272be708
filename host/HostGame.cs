using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part for the host program and the tests: registers the scene routines, loads
/// StartGame, advances frames, turns typed commands into NGUI clicks and EasyTouch gestures, and
/// prints what the renderer would draw.
/// </summary>
public class HostGame
{
    private readonly string _levelsDir;

    public HostGame(string levelsDir = null)
    {
        _levelsDir = levelsDir ?? Path.Combine(AppContext.BaseDirectory, "Levels");
    }

    /// <summary>
    /// Frames are paced to the wall clock, as the engine runs them, so answers from the network
    /// arrive at the game time they would; false runs them as fast as they go, each frame waiting
    /// until the requests sent so far have been answered.
    /// </summary>
    public bool RealTime = true;

    private bool _quit;

    /// <summary>True after "quit" or Application.Quit.</summary>
    public bool Quit
    {
        get { return _quit || EngineDriver.QuitRequested; }
    }

    public void Boot()
    {
        EngineDriver.Reset();
        Scenes.Register(_levelsDir);
        EngineDriver.LoadScene("StartGame");
        EngineDriver.Step();
    }

    /// <summary>
    /// One command: frames N, seconds S, click NAME, tap NAME|X Y, drag X Y Left|Right|Up|Down, key NAME (a KeyCode
    /// pressed and released in the next frame), type NAME TEXT, show,
    /// pause / resume (the app to the background and back: OnApplicationPause), push PAYLOAD, quit. Returns the text to print ("" for none).
    /// </summary>
    public string Execute(string command)
    {
        string line = command.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return "";
        }
        string[] parts = line.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                case "frames": Run(int.Parse(arg)); break;
                case "seconds": Run((int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 30f)); break;
                case "click": return Click(arg);
                case "tap": return Tap(arg);
                case "key": Input.SetKeyDownForFrame((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "drag": return Drag(arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                case "type": return TypeText(arg);
                case "show": return Show();
                case "pause": EngineDriver.SendApplicationPause(true); break;
                case "resume": EngineDriver.SendApplicationPause(false); break;
                // The push plug-in hands the payload to the game as native plug-ins do: a message to a named object.
                case "push": GameObject.Find("RemotePushNotificator").SendMessage("HandlePushNotificationsReceived", arg); break;
                case "quit": _quit = true; break;
                default: return "unknown command: " + parts[0];
            }
        }
        catch (Exception e)
        {
            return parts[0] + ": " + e.Message;
        }
        return "";
    }

    /// <summary>Advances the frames (paced to the wall clock when RealTime), stopping if the game quits.</summary>
    public void Run(int frames)
    {
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 1; i <= frames && !EngineDriver.QuitRequested; i++)
        {
            if (!RealTime)
            {
                BestHTTP.HTTPManager.WaitForRequests(10000);
            }
            EngineDriver.Step();
            int ahead = (int)(i * 1000 / 30 - clock.ElapsedMilliseconds);
            if (RealTime && ahead > 0)
            {
                Thread.Sleep(ahead);
            }
        }
    }

    /// <summary>NGUI's click: the OnClick message to the object under the finger, if its collider is on.</summary>
    private string Click(string name)
    {
        GameObject go = Find(name, true) ?? Find(name, false);
        if (go == null)
        {
            return "click: no active object " + name;
        }
        if (!Clickable(go))
        {
            return "click: " + name + " is hidden or disabled";
        }
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return "";
    }

    /// <summary>A player's typing: "type NAME TEXT" puts the text (the rest of the line) into the NGUI input NAME.</summary>
    private static string TypeText(string arg)
    {
        string[] a = arg.Split(new[] { ' ' }, 2);
        GameObject go = Find(a[0], false);
        UIInput input = go != null ? go.GetComponent<UIInput>() : null;
        if (input == null)
        {
            return "type: no active input " + a[0];
        }
        input.value = a.Length > 1 ? a[1] : "";
        return "";
    }

    /// <summary>EasyTouch's simple tap with the object as pickObject.</summary>
    private string Tap(string name)
    {
        string[] xy = name.Split(' ');
        int x, y;
        GameObject go = xy.Length == 2 && int.TryParse(xy[0], out x) && int.TryParse(xy[1], out y) ? CellObject(x, y) : Find(name, false);
        if (go == null)
        {
            return "tap: no active object " + name;
        }
        EasyTouch.RaiseSimpleTap(new Gesture { pickObject = go, position = go.transform.position });
        // A touch is also the mouse's left button for a frame, at the object's point (as cameras here map it).
        Input.ClickForFrame(go.transform.position);
        return "";
    }

    /// <summary>Tap X Y: the tile in that board cell, else the cell's container (an item used on a blocker).</summary>
    private static GameObject CellObject(int x, int y)
    {
        TileGameLayout layout = Object.FindObjectOfType<TileGameLayout>();
        if (layout == null)
        {
            return null;
        }
        Vector3 cell = Cell(layout, x, y);
        foreach (Tile t in Hits<Tile>(cell, LayerMaskEnum.Tile))
        {
            if (t.tileType != TileTypeEnum.Spawner)
            {
                return t.gameObject;
            }
        }
        List<TileContainerBase> containers = Hits<TileContainerBase>(cell, LayerMaskEnum.TileContainer);
        return containers.Count > 0 ? containers[0].gameObject : null;
    }

    /// <summary>
    /// The tile in grid cell X,Y (column from the left, row from the top, as show prints them):
    /// DragStart, then Drag over three frames with a delta past 5 tile widths (6.4) in the swipe's direction.
    /// </summary>
    private string Drag(string[] a)
    {
        TileGameLayout layout = Object.FindObjectOfType<TileGameLayout>();
        if (layout == null || a.Length < 3)
        {
            return "drag: no board, or not 'drag X Y DIR'";
        }
        int x = int.Parse(a[0]), y = int.Parse(a[1]);
        EasyTouch.SwipeType swipe = (EasyTouch.SwipeType)Enum.Parse(typeof(EasyTouch.SwipeType), a[2], true);
        Vector2 step = swipe == EasyTouch.SwipeType.Left ? new Vector2(-7f, 0) : swipe == EasyTouch.SwipeType.Right ? new Vector2(7f, 0)
            : swipe == EasyTouch.SwipeType.Up ? new Vector2(0, 7f) : new Vector2(0, -7f);
        Vector3 cell = Cell(layout, x, y);
        Tile tile = null;
        foreach (Tile t in Hits<Tile>(cell, LayerMaskEnum.Tile))
        {
            if (t.tileType != TileTypeEnum.Spawner)
            {
                tile = t;
                break;
            }
        }
        if (tile == null)
        {
            return "drag: no tile at " + x + "," + y;
        }
        EasyTouch.RaiseDragStart(new Gesture { pickObject = tile.gameObject, position = cell });
        for (int i = 0; i < 3; i++)
        {
            if (i > 0)
            {
                EngineDriver.Step();
            }
            EasyTouch.RaiseDrag(new Gesture { pickObject = tile.gameObject, position = cell, deltaPosition = step, swipe = swipe, actionTime = i / 30f });
        }
        return "";
    }

    /// <summary>Open panels with their labels and live buttons, the settings drawer, map buttons, and in a level the board.</summary>
    public string Show()
    {
        StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
        foreach (GameBasePanel panel in Object.FindObjectsOfType<GameBasePanel>())
        {
            sb.Append("panel " + panel.name.Replace("(Clone)", "") + "\n");
            foreach (Component c in panel.GetComponentsInChildren<Component>())
            {
                string text = c is UILabel && ((UILabel)c).enabled ? ((UILabel)c).text
                    : c is TextMeshProController && ((TextMeshProController)c).IsOpen ? ((TextMeshProController)c).text
                    : c is tk2dTextMesh && ((tk2dTextMesh)c).enabled ? ((tk2dTextMesh)c).text : null;
                if (!string.IsNullOrEmpty(text))
                {
                    sb.Append("  " + c.name + ": " + text.Replace("\n", " ") + "\n");
                }
            }
            sb.Append("  buttons: " + string.Join(", ", Buttons(panel.gameObject)) + "\n");
        }
        // The settings drawer (the map's SettingComponent, the level's MenuPanel): open or not, and what its mute and notify sprites show.
        foreach (MonoBehaviour d in new MonoBehaviour[] { Object.FindObjectOfType<SettingComponent>(), Object.FindObjectOfType<MenuPanel>() })
        {
            if (d != null)
            {
                Func<string, string> off = f => ((UISprite)Field(d, f)).enabled ? "off" : "on";
                sb.Append("settings " + ((bool)Field(d, "setting") ? "open" : "closed") + ": music " + off("_musicMute") + ", sound " + off("_soundMute")
                    + (d is SettingComponent ? ", notify " + off("_notifyEnable") : "") + "\n");
            }
        }
        foreach (ExceptionTran notice in Object.FindObjectsOfType<ExceptionTran>())
        {
            if (notice._excLabel != null && notice._excLabel.IsOpen && !string.IsNullOrEmpty(notice._excLabel.text))
            {
                sb.Append("notice: " + notice._excLabel.text + "\n");
            }
        }
        if (GuideMapManager.Instance != null)
        {
            sb.Append("map guide: " + GuideMapManager.Instance.text.text + "\n");
        }
        GuideManager guide = GuideManager.Instance();
        if (guide != null && guide.camera.activeSelf && guide.currentStep > 0)
        {
            sb.Append("guide step " + guide.currentStep + "\n");
        }
        List<string> items = new List<string>();
        foreach (tk2dUIItem item in Object.FindObjectsOfType<tk2dUIItem>())
        {
            if (TakesClick(item.gameObject) && !UnderPanel(item.transform))
            {
                items.Add(item.name);
            }
        }
        if (items.Count > 0)
        {
            sb.Append("map buttons (" + items.Count + "): " + string.Join(", ", items.GetRange(0, Math.Min(8, items.Count))) + (items.Count > 8 ? ", ..." : "") + "\n");
        }
        foreach (PlayerPosParent marker in Object.FindObjectsOfType<PlayerPosParent>())
        {
            marker.infoList.ForEach(p => sb.Append("map player " + p.playerID + " at level " + marker.levelID + ", stars " + p.starCountLabel.text + "\n"));
        }
        TileGameLayout layout = Object.FindObjectOfType<TileGameLayout>();
        if (layout != null)
        {
            AppendBoard(sb, layout);
        }
        TileGameManager m = Object.FindObjectOfType<TileGameManager>();
        if (m != null && m.levelInfoData != null && m.levelInfoData.levelType == LevelEnum.Battle && Object.FindObjectOfType<MenuPanel>() != null)
        {
            AppendBattle(sb, m, Object.FindObjectOfType<MenuPanel>());
        }
        return sb.ToString();
    }

    /// <summary>Blood and anger counts, the bars' fill, and the princess's and the enemy's states.</summary>
    private static void AppendBattle(StringBuilder sb, TileGameManager m, MenuPanel menu)
    {
        PrincessStateMachine p = Object.FindObjectOfType<PrincessStateMachine>();
        WitchStateMachine w = Object.FindObjectOfType<WitchStateMachine>();
        Func<LabelUpTool, string> fill = t => t.GetComponentInChildren<UISprite>().fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
        sb.Append("battle: princess blood " + m.hamsterBlood + "/" + m.levelInfoData.hamsterBlood + " (bar " + fill(menu._hamsterTool) + "), enemy blood "
            + m.enemyBlood + "/" + m.levelInfoData.enemyBlood + " (bar " + fill(menu._enemyTool) + ")\n");
        sb.Append("anger: princess " + m.princessCollectionCount + " (bar " + fill(menu._hamsterAngryTool) + "), enemy " + m.witchCollectionCount
            + " (bar " + fill(menu._enemyAngryTool) + ")\n");
        sb.Append("states: princess " + (p != null && p.currentState != null ? p.currentStateName.ToString() : "-")
            + ", enemy " + (w != null && w.currentState != null ? w.currentStateName.ToString() : "-") + "\n");
    }

    private static void AppendBoard(StringBuilder sb, TileGameLayout layout)
    {
        TileGameManager manager = Object.FindObjectOfType<TileGameManager>();
        sb.Append("board " + layout.gridCoordinate.x + "x" + layout.gridCoordinate.y + ", moves used " + Field(manager, "_move") + ", score " + Field(manager, "_score") + "\n");
        for (int y = 0; y < (int)layout.gridCoordinate.y; y++)
        {
            StringBuilder row = new StringBuilder(y.ToString().PadLeft(3) + " ");
            for (int x = 0; x < (int)layout.gridCoordinate.x; x++)
            {
                Vector3 cell = Cell(layout, x, y);
                string name = ".";
                foreach (TileContainerBase c in Hits<TileContainerBase>(cell, LayerMaskEnum.TileContainer))
                {
                    name = c.containerType == TileContainerTypeEnum.Solid ? "#" : c.containerType == TileContainerTypeEnum.Empty ? "_" : name;
                }
                foreach (Tile t in Hits<Tile>(cell, LayerMaskEnum.Tile))
                {
                    if (t.tileType != TileTypeEnum.Spawner)
                    {
                        string sprite = t.tileSprite != null ? t.tileSprite.spriteName : null;
                        name = !string.IsNullOrEmpty(sprite) ? sprite : t.tileType == TileTypeEnum.Normal ? t.tileElementType.ToString() : t.tileType.ToString();
                        name = name.StartsWith("Tile") && name.Length > 4 ? name.Substring(4) : name;
                        // The count a tile shows on itself (colour star hits, time bomb moves, time bonus).
                        string label = t.TileLabel != null ? t.TileLabel.text : null;
                        name += (string.IsNullOrEmpty(label) || label.Trim().Length == 0 ? "" : ":" + label.Trim()) + (t.isBlocked ? "(grey)" : "");
                        break;
                    }
                }
                foreach (Blocker b in Hits<Blocker>(cell, LayerMaskEnum.Blocker))
                {
                    name = b.blockerType + (name == "." ? "" : "/" + name);
                }
                row.Append(name.PadRight(12) + " ");
            }
            sb.Append(row.ToString().TrimEnd() + "\n");
        }
        // The hint: the tiles of a possible move play their hint animation once the board has been idle long enough.
        List<Tile> hints = Field(manager, "hintTiles") as List<Tile>;
        if (hints != null && hints.Count > 0 && Field(manager, "_animationStarted") is bool shown && shown)
        {
            GFRectGrid grid = layout.GetComponent<GFRectGrid>();
            sb.Append("hint:" + string.Concat(hints.ConvertAll(t => { Vector3 g = grid.WorldToGrid(t.transform.position); return " " + (int)Math.Round(g.x) + "," + (int)Math.Round(-g.y); })) + "\n");
        }
    }

    private static Vector3 Cell(TileGameLayout layout, int x, int y)
    {
        return layout.GetComponent<GFRectGrid>().GridToWorld(new Vector3(x, -y, 0));
    }

    private static List<T> Hits<T>(Vector3 point, LayerMaskEnum layer) where T : Component
    {
        List<T> list = new List<T>();
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(point, Vector2.zero, float.PositiveInfinity, LayerMaskUtil.GetRaycastLayer(layer)))
        {
            T c = hit.collider.GetComponent<T>();
            if (c != null && !list.Contains(c))
            {
                list.Add(c);
            }
        }
        return list;
    }

    private static object Field(object target, string name)
    {
        FieldInfo f = target == null ? null : target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return f == null ? "?" : f.GetValue(target);
    }

    private static List<string> Buttons(GameObject root)
    {
        List<string> names = new List<string>();
        foreach (Transform t in root.GetComponentsInChildren<Transform>())
        {
            if (TakesClick(t.gameObject) && !names.Contains(t.name))
            {
                names.Add(t.name);
            }
        }
        return names;
    }

    private static bool UnderPanel(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t.GetComponent<GameBasePanel>() != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>An NGUI listener with a click handler or an enabled 2D Toolkit item, that can be hit now.</summary>
    private static bool TakesClick(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        tk2dUIItem item = go.GetComponent<tk2dUIItem>();
        return ((listener != null && listener.onClick != null) || (item != null && item.enabled)) && Clickable(go);
    }

    /// <summary>Its collider on, or without one, some widget of it shown.</summary>
    private static bool Clickable(GameObject go)
    {
        if (!go.activeInHierarchy)
        {
            return false;
        }
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box != null)
        {
            return box.enabled;
        }
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget w in widgets)
        {
            if (w.enabled)
            {
                return true;
            }
        }
        return widgets.Length == 0;
    }

    /// <summary>
    /// The active object with that name, or path a/b (the last names of its parent chain); the most
    /// recently created one (the top panel) when several match; with clickable, only those that take a click.
    /// </summary>
    private static GameObject Find(string path, bool clickable)
    {
        // "name#N": the N-th such object (from 0, oldest first), for rows of same-named copies.
        string[] parts = path.Split('#');
        string[] names = parts[0].Split('/');
        List<GameObject> found = new List<GameObject>();
        foreach (GameObject go in EngineDriver.AllObjects())
        {
            if (!go.activeInHierarchy || (clickable && !TakesClick(go)))
            {
                continue;
            }
            Transform t = go.transform;
            int n = names.Length - 1;
            while (n >= 0 && t != null && t.name == names[n])
            {
                t = t.parent;
                n--;
            }
            if (n < 0)
            {
                found.Add(go);
            }
        }
        int nth = parts.Length > 1 ? int.Parse(parts[1]) : found.Count - 1;
        return nth >= 0 && nth < found.Count ? found[nth] : null;
    }
}
