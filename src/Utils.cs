/*
 * Provides an unscaled-time easing value, JSON reading and writing with typed getters that fall
 * back to defaults, and two random streams. It also covers two-digit and time text formatting,
 * recursive layer, color and alpha changes over a GameObject tree, a canvas height calculation and
 * the tracing of a board region's outline. Documents are written under persistentDataPath/sky and
 * tuning is read from streamingAssetsPath/JSON, both through LoadJSON. RandLogic needs
 * InitRandLogic first. SetDangerZoneLines marks tiles in a static grid, finds a start tile, then
 * passes a shared position and direction between four walker methods until the outline closes, and
 * feeds the corners to a LineRenderer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Tile = UnityEngine.Vector2Int;

public static class Utils
{
    /// <summary>
    /// Captures Time.unscaledTime at construction, so progress runs in real time even while
    /// Time.timeScale is zero. Being a struct, it is copied on assignment, and each copy has its
    /// own callback field.
    /// </summary>
    public struct Ease
    {
        float mTime;
        float mDuration;
        float mFrom;
        float mTo;
        Callback mCallback;

        public delegate void Callback();

        public Ease(float from, float to, float duration, Callback callback)
        {
            mTime = Time.unscaledTime;
            mDuration = duration;
            mFrom = from;
            mTo = to;
            mCallback = callback;
        }

        /// <summary>
        /// Computes t = elapsed / duration and returns (from - to) * t * (t - 2) + from. This
        /// equals from at t = 0 and to at t = 1 and changes fastest at the start; from 0 to 100 at
        /// half the duration it gives 75.
        /// </summary>
        public float EaseIn()
        {
            // With a zero duration any later frame gives infinity and returns mTo, but at the same
            // instant 0/0 is NaN, which fails both checks and makes the formula return NaN.
            float t = (Time.unscaledTime - mTime) / mDuration;
            if (t <= 0.0f)
                return mFrom;

            if (t >= 1.0f)
            {
                // The callback runs once, on the first call with t at or past 1, then is cleared.
                // The clearing lands on the struct the method runs on, so calling through a copy,
                // such as one read from a property, leaves the original's callback set.
                if (mCallback != null)
                {
                    mCallback();
                    mCallback = null;
                }
                return mTo;
            }

            return (mFrom - mTo) * t * (t - 2) + mFrom;
        }
    }

    /// <summary>
    /// Where streamingAssetsPath is a URL, as on Android, LoadJSON takes its download branch.
    /// </summary>
    public static JObject LoadTuning(string fname)
    {
        return LoadJSON(Path.Combine(Application.streamingAssetsPath, "JSON", fname));
    }

    #region JSON

    /// <summary>
    /// SaveJSONDoc and LoadJSONDoc both resolve names here, so a saved document is read back from
    /// the same folder.
    /// </summary>
    public static string GetJSONDocFullPath(string fname)
    {
        return Path.Combine(Application.persistentDataPath, "sky", fname);
    }

    public static JObject LoadJSONDoc(string fname)
    {
        return LoadJSON(GetJSONDocFullPath(fname));
    }

    /// <summary>
    /// Picks the source by the path: anything containing "://" is fetched with WWW, anything else
    /// is read from disk. In both branches the root is cast to JObject, so a top-level array throws
    /// InvalidCastException.
    /// </summary>
    public static JObject LoadJSON(string fullPath)
    {
        if (fullPath.Contains("://"))
        {
            // Load from external URL.
            using (var www = new WWW(fullPath))
            {
                // Spins until the request finishes, blocking the calling thread for the whole
                // download.
                while (!www.isDone)
                {
                }
                return (JObject)JToken.Parse(www.text);
            }
        }
        else
        {
            if (File.Exists(fullPath))
            {
                using (var file = File.OpenText(fullPath))
                using (var reader = new JsonTextReader(file))
                {
                    return (JObject)JToken.ReadFrom(reader);
                }
            }
            // A missing local file yields an empty object rather than null, so the result can go
            // straight to JSONGet, which then returns its defaults.
            return new JObject();
        }
    }

    /// <summary>
    /// Creates the folder when needed and overwrites any existing file with indented JSON. Failures
    /// are logged rather than thrown, so the caller gets no signal that nothing was written.
    /// </summary>
    public static void SaveJSONDoc(JObject json, string fname)
    {
        try
        {
            string path = GetJSONDocFullPath(fname);

            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var file = new FileInfo(path);
            using (StreamWriter writer = File.CreateText(path))
            {
                using (var jwriter = new JsonTextWriter(writer))
                {
                    jwriter.Formatting = Formatting.Indented;
                    json.WriteTo(jwriter);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Error writing {0}: {1}", fname, e.ToString());
        }
    }

    /// <summary>
    /// The overload is chosen by the default's type. A missing key returns the default, while a
    /// present one goes through Newtonsoft's explicit cast, which throws if the value does not
    /// convert.
    /// </summary>
    public static int JSONGet(JObject json, string key, int defaultValue)
    {
        JToken v = json[key];
        return v == null ? defaultValue : (int)v;
    }

    public static float JSONGet(JObject json, string key, float defaultValue)
    {
        JToken v = json[key];
        return v == null ? defaultValue : (float)v;
    }

    public static bool JSONGet(JObject json, string key, bool defaultValue)
    {
        JToken v = json[key];
        return v == null ? defaultValue : (bool)v;
    }

    public static JObject JSONGet(JObject json, string key, JObject defaultValue)
    {
        // Uses as rather than a cast, so a key holding an array or a scalar also yields the
        // default.
        JObject v = json[key] as JObject;
        return v == null ? defaultValue : v;
    }

    public static string JSONGet(JObject json, string key, string defaultValue)
    {
        JToken v = json[key];
        return v == null ? defaultValue : (string)v;
    }

    /// <summary>
    /// Compares each element as a string; a null array counts as not containing the value.
    /// </summary>
    public static bool JArrayContains(JArray arr, string value)
    {
        if (arr == null)
            return false;

        for (int i = 0; i < arr.Count; ++i)
            if ((string)arr[i] == value)
                return true;
        return false;
    }

    /// <summary>
    /// Removes only the first match and stops, so later duplicates stay; a null array is ignored.
    /// </summary>
    public static void JArrayRemove(JArray arr, string value)
    {
        if (arr != null)
            for (int i = 0; i < arr.Count; ++i)
                if ((string)arr[i] == value)
                {
                    arr.RemoveAt(i);
                    return;
                }
    }

    #endregion

    /// <summary>
    /// Feeds GetRandomSeed and is separate from sRandLogic, so drawing seeds does not shift the
    /// logic sequence.
    /// </summary>
    public static System.Random sRandRand = new System.Random();

    // debugging
    public static void Assert(bool condition, string message = null)
    {
    }

    /// <summary>
    /// Unity's integer Range excludes max, so Rand(0, 3) yields 0, 1 or 2.
    /// </summary>
    public static int Rand(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    public static int GetRandomSeed()
    {
        return sRandRand.Next();
    }

    /// <summary>
    /// Null until InitRandLogic runs, and RandLogic throws NullReferenceException before then.
    /// Seeding with the same value replays the same RandLogic results.
    /// </summary>
    private static System.Random sRandLogic = null;

    // game logic
    public static void InitRandLogic(int seed)
    {
        sRandLogic = new System.Random(seed);
    }

    public static int RandLogic(int min, int max)
    {
        // System.Random.Next also excludes max and throws if min exceeds max.
        return sRandLogic.Next(min, max);
    }

    /// <summary>
    /// Reads two digit characters at offset as tens and units: "0712" at offset 2 gives 1*10 + 2 =
    /// 12. Characters are not checked, and offset + 1 must lie inside the string.
    /// </summary>
    public static int BCD2Num(string s, int offset)
    {
        char upper = s[offset];
        char lower = s[offset + 1];
        return (lower - '0') + (upper - '0') * 10;
    }

    /// <summary>
    /// Pads to at least two digits, so 7 becomes "07", while 123 stays three digits that BCD2Num
    /// would not read whole.
    /// </summary>
    public static string Num2BCD(int num)
    {
        return string.Format("{0:00}", num);
    }

    public static int Clamp(int val, int min, int max)
    {
        if (val < min)
            return min;

        if (val > max)
            return max;

        return val;
    }

    public static string FormatWithCommas(int n)
    {
        // Uses the current culture's group separator, so 1234567 is "1,234,567" under an English
        // culture and may differ elsewhere.
        return string.Format("{0:n0}", n);
    }

    /// <summary>
    /// 45 gives "45 s" and 125 gives "2:05". 3725 gives 62 minutes, split into 1 hour and 2
    /// minutes, for "1:02:05". Negative input takes the first branch, as in "-5 s".
    /// </summary>
    public static string FormatTime(int seconds)
    {
        if (seconds < 60)
            return seconds + " s";

        int minutes = seconds / 60;
        seconds -= minutes * 60;

        if (minutes < 60)
            return string.Format("{0}:{1:00}", minutes, seconds);

        int hours = minutes / 60;
        minutes -= hours * 60;
        return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
    }

    /// <summary>
    /// Recurses depth-first through transform children, inactive ones included.
    /// </summary>
    public static void SetLayerRecursive(GameObject obj, int layer)
    {
        obj.layer = layer;
        for (int i = 0; i < obj.transform.childCount; ++i)
        {
            SetLayerRecursive(obj.transform.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// Sets the full color, alpha included, on every Image and TextMeshProUGUI in the tree;
    /// children are visited even when the parent has neither.
    /// </summary>
    public static void SetColorRecursive(GameObject obj, Color color)
    {
        Image image = obj.GetComponent<Image>();
        if (image != null)
        {
            image.color = color;
        }

        TextMeshProUGUI text = obj.GetComponent<TextMeshProUGUI>();
        if (text != null)
        {
            text.color = color;
        }

        for (int i = 0; i < obj.transform.childCount; ++i)
        {
            SetColorRecursive(obj.transform.GetChild(i).gameObject, color);
        }
    }

    public static void SetAlphaRecursive(GameObject obj, float alpha)
    {
        // Reading renderer.material gives the renderer its own material instance, so other objects
        // sharing that material are untouched. Only Renderer components change, keeping their red,
        // green and blue.
        Renderer renderer = obj.GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g,
                renderer.material.color.b, alpha);
        }

        for (int i = 0; i < obj.transform.childCount; ++i)
        {
            SetAlphaRecursive(obj.transform.GetChild(i).gameObject, alpha);
        }
    }

    /// <summary>
    /// Lerps between 1920 scaled by the screen's height-to-width ratio over 16/9 and a fixed 1920.
    /// A 1080 by 2340 screen gives 2340 at matchHeight 0, 1920 at 1 and 2130 at 0.5; at exactly
    /// 9:16 both ends are 1920.
    /// </summary>
    public static float CorrectCanvasHeight(float matchHeight)
    {
        var yToX = (float) Screen.height / (float) Screen.width;
        var yToX_base = 16f / 9f;
        return Mathf.Lerp(1920f * yToX / yToX_base, 1920f, matchHeight);
    }

    /// <summary>
    /// Survives scene loads and is returned as object; SetDangerZoneLines casts it back and reads
    /// its LineRenderer.
    /// </summary>
    public static object CreateDangerZoneLineObject()
    {
        var obj = UnityEngine.Object.Instantiate(GameBoard.Instance.DangerZonePrefab);
        UnityEngine.Object.DontDestroyOnLoad(obj);
        return obj;
    }

    private enum DangerZoneDirection
    {
        Right,
        Down,
        Left,
        Up
    }

    /// <summary>
    /// Sorts higher rows first and, within a row, higher x first: (2,5) precedes (1,5), and any
    /// tile with y 6 precedes both.
    /// </summary>
    private static int TileSorting(Tile a, Tile b)
    {
        if (a.y > b.y)
            return -1;

        if (a.y < b.y)
            return 1;

        return b.x - a.x;
    }

    /// <summary>
    /// Sized from the board on the first SetDangerZoneLines call and reused afterwards; the walkers
    /// share it and the point list.
    /// </summary>
    private static bool[,] sDangerZoneGrid;
    private static List<Vector3> sDangerZoneLines = new List<Vector3>();

    /// <summary>
    /// Moves right along the top edge while the next tile is marked. If the tile up and to the
    /// right is marked, it stops, records the top-right corner, which is that tile's bottom-left,
    /// jumps to it and turns Up. Otherwise it turns Down. It appends exactly one point.
    /// </summary>
    private static void DangerZoneRight(ref int x, ref int y, ref DangerZoneDirection direction)
    {
        bool isTurn = false;
        while (x + 1 < GameBoard.Instance.Width && sDangerZoneGrid[x + 1, y])
        {
            if (y + 1 < GameBoard.Instance.Height && sDangerZoneGrid[x + 1, y + 1])
            {
                isTurn = true;
                break;
            }

            x = x + 1;
        }

        // Every point, the first included, gets the same 0.2 raise, so the closing test compares
        // like with like.
        sDangerZoneLines.Add(GameBoard.Instance.Tile2TopRight(x, y) + Vector3.up * 0.2f);

        if (isTurn)
        {
            y = y + 1;
            x = x + 1;
        }

        direction = isTurn ? DangerZoneDirection.Up : DangerZoneDirection.Down;
    }

    /// <summary>
    /// Climbs the left edge, turning Left when the tile up and to the left is marked; records the
    /// top-left corner, otherwise continues Right.
    /// </summary>
    private static void DangerZoneUp(ref int x, ref int y, ref DangerZoneDirection direction)
    {
        bool isTurn = false;
        while (y + 1 < GameBoard.Instance.Height && sDangerZoneGrid[x, y + 1])
        {
            if (x - 1 >= 0 && sDangerZoneGrid[x - 1, y + 1])
            {
                isTurn = true;
                break;
            }

            y = y + 1;
        }

        sDangerZoneLines.Add(GameBoard.Instance.Tile2TopLeft(x, y) + Vector3.up * 0.2f);

        if (isTurn)
        {
            x = x - 1;
            y = y + 1;
        }

        direction = isTurn ? DangerZoneDirection.Left : DangerZoneDirection.Right;
    }

    /// <summary>
    /// Runs left along the bottom edge, turning Down when the tile down and to the left is marked;
    /// records the bottom-left corner, otherwise continues Up.
    /// </summary>
    private static void DangerZoneLeft(ref int x, ref int y, ref DangerZoneDirection direction)
    {
        bool isTurn = false;
        while (x - 1 >= 0 && sDangerZoneGrid[x - 1, y])
        {
            if (y - 1 >= 0 && sDangerZoneGrid[x - 1, y - 1])
            {
                isTurn = true;
                break;
            }

            x = x - 1;
        }

        sDangerZoneLines.Add(GameBoard.Instance.Tile2BottomLeft(x, y) + Vector3.up * 0.2f);

        if (isTurn)
        {
            y = y - 1;
            x = x - 1;
        }

        direction = isTurn ? DangerZoneDirection.Down : DangerZoneDirection.Up;
    }

    /// <summary>
    /// Descends the right edge, turning Right when the tile down and to the right is marked;
    /// records the bottom-right corner, otherwise continues Left.
    /// </summary>
    private static void DangerZoneDown(ref int x, ref int y, ref DangerZoneDirection direction)
    {
        bool isTurn = false;
        while (y - 1 >= 0 && sDangerZoneGrid[x, y - 1])
        {
            if (x + 1 < GameBoard.Instance.Width && sDangerZoneGrid[x + 1, y - 1])
            {
                isTurn = true;
                break;
            }

            y = y - 1;
        }

        sDangerZoneLines.Add(GameBoard.Instance.Tile2BottomRight(x, y) + Vector3.up * 0.2f);

        if (isTurn)
        {
            x = x + 1;
            y = y - 1;
        }

        direction = isTurn ? DangerZoneDirection.Right : DangerZoneDirection.Left;
    }

    public static void SetDangerZoneLines(object obj, List<Tile> tiles)
    {
        var gameObject = (GameObject) obj;
        var lineRenderer = gameObject.GetComponent<LineRenderer>();

        // Returning early keeps the start search below from running on a grid with no marked tile.
        if (tiles.Count == 0)
        {
            lineRenderer.positionCount = 0;
            lineRenderer.SetPositions(new Vector3[] { });
            return;
        }

        // 1. build a grid of array, and 2. based on the grid array to generate vector 3 points

        if (sDangerZoneGrid == null)
            sDangerZoneGrid = new bool[GameBoard.Instance.Width, GameBoard.Instance.Height];
        // The grid is reused, so without clearing, tiles from the previous call would stay marked
        // and join the outline.
        Array.Clear(sDangerZoneGrid, 0, sDangerZoneGrid.Length);

        for (var i = 0; i < tiles.Count; ++i)
        {
            // A tile outside the board throws IndexOutOfRangeException; a duplicate tile just sets
            // the same cell again.
            sDangerZoneGrid[tiles[i].x, tiles[i].y] = true;
        }

        sDangerZoneLines.Clear();

        // Scans rows top-down, each left to right, so the start is the leftmost tile of the
        // highest marked row, with nothing marked above or left of its top-left corner.
        var x = 0;
        var y = GameBoard.Instance.Height - 1;
        while (!sDangerZoneGrid[x, y])
        {
            x ++;
            if (x >= GameBoard.Instance.Width)
            {
                x = 0;
                y --;

                if (y < 0)
                {
                    break;
                }
            }
        }

        sDangerZoneLines.Add(GameBoard.Instance.Tile2TopLeft(x, y) + Vector3.up * 0.2f);

        var returned = false;
        // Starting Right from that corner walks the outline clockwise, with the marked area on the
        // walker's right.
        var direction = DangerZoneDirection.Right;

        // Each pass adds one corner. A single tile gives top-left, top-right, bottom-right,
        // bottom-left and top-left again, and the test stops there. Only tiles joined by edges to
        // the start tile are traced.
        while (!returned)
        {
            switch (direction)
            {
                case DangerZoneDirection.Right:
                    DangerZoneRight(ref x, ref y, ref direction);
                    break;

                case DangerZoneDirection.Down:
                    DangerZoneDown(ref x, ref y, ref direction);
                    break;

                case DangerZoneDirection.Left:
                    DangerZoneLeft(ref x, ref y, ref direction);
                    break;

                case DangerZoneDirection.Up:
                    DangerZoneUp(ref x, ref y, ref direction);
                    break;
            }

            // dangerzone can only be concave, so detecting return by detecting whether we've come back to the starting line
            returned =
                sDangerZoneLines.Count >= 4 &&
                Vector3.SqrMagnitude(sDangerZoneLines[0] - sDangerZoneLines[sDangerZoneLines.Count - 1]) < 0.01f;
        }

        // ToArray gives the LineRenderer its own copy, so the shared list can be cleared on the
        // next call.
        lineRenderer.positionCount = sDangerZoneLines.Count;
        lineRenderer.SetPositions(sDangerZoneLines.ToArray());
    }

    public static object DrawLine(Vector3 a, Vector3 b, UnityEngine.Color color)
    {
        return null;
    }

    public static void ClearLine(object line)
    {
    }
}
