/*
 * Queues tutorial overlay actions and then lays them out on screen. The Show and InvertArrow
 * methods only append ActionData entries. Apply activates the overlay and the lock canvas, then
 * starts a coroutine on ScreenManager that waits two frames, handles each queued action in order
 * and empties the queue. One shared message panel and one arrow per index are created on first use
 * and reused afterwards, and Update advances drag arrows every frame. Hide resets the button flag,
 * deactivates everything and empties both lists, so a step is queue actions, Apply, then Hide
 * before the next step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// TutorialOverlays — shows message bubbles and animated arrows during tutorial.
// Driven by a queue of ActionData; Apply() processes all queued actions.

public class TutorialOverlays : MonoBehaviour
{
    public GameObject TutorialPanelPrefab;
    public GameObject TutorialArrowPrefab;
    public CanvasScaler TutorialLocked;
    public TutorialLocked Locked;

    /// <summary>
    /// Arrows keyed by the caller's arrow index. Entries are only hidden by Hide and never removed,
    /// so an index keeps its arrow object for the life of this component.
    /// </summary>
    private Dictionary<int, GameObject> _tutorialArrows = new Dictionary<int, GameObject>();
    /// <summary>
    /// Drag animations stepped in Update; only Hide clears this list.
    /// </summary>
    private List<DragArrow> _dragArrows = new List<DragArrow>();
    /// <summary>
    /// Pending actions, read in order and then cleared by ApplyActions.
    /// </summary>
    private List<ActionData> _actions = new List<ActionData>();
    private GameObject _tutorialPanel;
    private Button _button;
    /// <summary>
    /// Set by OnButtonPressed and reset by Hide; callers poll it through IsButtonPressed.
    /// </summary>
    private bool _buttonPressed;

    // ---- Public API (each queues an action) ----

    public void ShowTutorialMessage(float x = 0f, float y = 0f, string text = null, OverlayAnchor anchor = OverlayAnchor.Middle)
    {
        // Arrow index -1 with no target object sends ApplyActions to its last branch, where x and
        // y become an anchoredPosition offset from the anchor point chosen by anchor.
        _actions.Add(new ActionData(Action.Message, text, x, y, null, anchor, -1));
    }

    public void ShowTutorialMessageAtGO(GameObject go, float x = 0f, float y = 0f, string text = null, OverlayAnchor anchor = OverlayAnchor.Middle)
    {
        // When a target is given, it takes precedence over any arrow index, and x and y are added
        // to the chosen point on the target's world-space rectangle.
        _actions.Add(new ActionData(Action.Message, text, x, y, go, anchor, -1));
    }

    public void ShowTutorialMessageAtArrow(float x = 0f, float y = 0f, string text = null, int arrowIndex = 0, OverlayAnchor anchor = OverlayAnchor.Middle)
    {
        // A negative arrowIndex makes this behave like ShowTutorialMessage. Actions run in queue
        // order, so an arrow placed by an earlier action is read at its new position. If the arrow
        // does not exist yet, GetArrow creates it at the origin. The panel ends up 220 units above
        // the computed point.
        _actions.Add(new ActionData(Action.Message, text, x, y, null, anchor, arrowIndex));
    }

    public void ShowTutorialMessageAtTile(int x, int y, string message)
    {
        // Midpoint of the tile's top-left and top-right corners, i.e. the centre of its top edge,
        // converted to screen pixels now; later camera moves do not change the queued point.
        Vector3 c = (GameBoard.Instance.Tile2TopLeft(x, y) + GameBoard.Instance.Tile2TopRight(x, y)) / 2f;
        Vector2 screen = GameBoard.Instance.Camera.WorldToScreenPoint(c);
        _actions.Add(new ActionData(Action.MessageWorldPos, message, screen.x, screen.y, null, OverlayAnchor.Middle, -1));
    }

    public void ShowArrow(float x, float y, OverlayAnchor anchor = OverlayAnchor.Middle, int arrowIndex = 0)
    {
        _actions.Add(new ActionData(Action.Arrow, null, x, y, null, anchor, arrowIndex));
    }

    public void ShowArrowAtTile(int x, int y, int arrowIndex = 0)
    {
        Vector3 c = (GameBoard.Instance.Tile2TopLeft(x, y) + GameBoard.Instance.Tile2TopRight(x, y)) / 2f;
        Vector2 screen = GameBoard.Instance.Camera.WorldToScreenPoint(c);
        // Same top-edge midpoint as for messages, raised 20 pixels.
        _actions.Add(new ActionData(Action.ArrowWorldPos, null, screen.x, screen.y + 20f, null, OverlayAnchor.Middle, arrowIndex));
    }

    public void ShowDragArrow(int fromX, int fromY, int toX, int toY, int arrowIndex = 0)
    {
        Vector3 p1 = (GameBoard.Instance.Tile2TopLeft(fromX, fromY) + GameBoard.Instance.Tile2TopRight(fromX, fromY)) / 2f;
        Vector2 from = GameBoard.Instance.Camera.WorldToScreenPoint(p1);
        Vector3 p2 = (GameBoard.Instance.Tile2TopLeft(toX, toY) + GameBoard.Instance.Tile2TopRight(toX, toY)) / 2f;
        Vector2 to = GameBoard.Instance.Camera.WorldToScreenPoint(p2);
        // Both ends are lowered by 10 pixels. The six-argument constructor keeps a separate end
        // point in x2 and y2.
        _actions.Add(new ActionData(Action.DragArrow, from.x, from.y - 10f, to.x, to.y - 10f, arrowIndex));
    }

    public void ShowArrowAtGO(GameObject go, float x = 0f, float y = 0f, OverlayAnchor anchor = OverlayAnchor.Middle, int arrowIndex = 0)
    {
        _actions.Add(new ActionData(Action.Arrow, null, x, y, go, anchor, arrowIndex));
    }

    public void InvertArrow(int arrowIndex)
    {
        // Queues a fixed 180-degree Z rotation for the arrow; Hide sets the rotation back to zero.
        _actions.Add(new ActionData(Action.InvertArrow, null, 0f, 0f, null, OverlayAnchor.Middle, arrowIndex));
    }

    // ---- Apply: process all queued actions ----

    public void Apply()
    {
        this.gameObject.SetActive(true);
        TutorialLocked.gameObject.SetActive(true);
        // The coroutine runs on ScreenManager rather than on this component. It reads _actions
        // only after its two-frame wait, so actions queued after Apply but before that wait ends
        // are handled in the same pass.
        ScreenManager.Instance.StartCoroutine(ApplyActions());
    }

    private void Update()
    {
        // Each drag arrow is repositioned once per frame while this object is active.
        for (int i = 0; i < _dragArrows.Count; i++)
            _dragArrows[i].Update();
    }

    private IEnumerator ApplyActions()
    {
        // Two frames pass before any corners or positions are read, so the values come from after
        // the activation done in Apply.
        yield return null;
        yield return null;

        for (int i = 0; i < _actions.Count; i++)
        {
            ActionData d = _actions[i];
            switch (d.action)
            {
                case Action.Message:
                    {
                        GameObject panel = GetTutorialPanel();
                        float x = d.x;
                        float y = d.y;
                        if (d.go != null)
                        {
                            // GetWorldCorners fills the shared array as bottom-left, top-left,
                            // top-right, bottom-right, the order GetAnchoredPosition indexes by.
                            d.go.GetWorldCorners(sCorners);
                            Vector2 pos = GetAnchoredPosition(d.anchor, sCorners, x, y);
                            panel.transform.position = pos;
                        }
                        else if (d.arrowIndex >= 0)
                        {
                            GameObject arrow = GetArrow(d.arrowIndex);
                            arrow.GetComponent<RectTransform>().GetWorldCorners(sCorners);
                            Vector2 pos = GetAnchoredPosition(d.anchor, sCorners, x, y);
                            panel.transform.position = pos;
                            RectTransform rt = panel.GetComponent<RectTransform>();
                            // After the panel is placed from the arrow's rectangle, it is raised
                            // another 220 units in anchored space on top of the y offset.
                            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, rt.anchoredPosition.y + 220f);
                        }
                        else
                        {
                            RectTransform rt = panel.GetComponent<RectTransform>();
                            // Anchors are set before anchoredPosition, so x and y offset the pivot
                            // from the anchor point. For example, TopRight with (-50, -40) puts
                            // the pivot 50 left of and 40 below the parent's top-right corner.
                            SetAnchoring(panel, d.anchor);
                            rt.anchoredPosition = new Vector2(x, y);
                        }
                        // The panel is shared, so a later message action in the same batch moves
                        // it again and replaces this text.
                        UnityInterface.FindChild<TextMeshProUGUI>(panel, "Text").SetText(d.message);
                        break;
                    }
                case Action.Arrow:
                    {
                        GameObject arrow = GetArrow(d.arrowIndex);
                        float x = d.x;
                        float y = d.y;
                        if (d.go != null)
                        {
                            d.go.GetWorldCorners(sCorners);
                            Vector2 pos = GetAnchoredPosition(d.anchor, sCorners, x, y);
                            arrow.transform.position = pos;
                        }
                        else
                        {
                            RectTransform rt = arrow.GetComponent<RectTransform>();
                            SetAnchoring(arrow, d.anchor);
                            rt.anchoredPosition = new Vector2(x, y);
                        }
                        break;
                    }
                case Action.MessageWorldPos:
                    {
                        GameObject panel = GetTutorialPanel();
                        // d.x and d.y hold the screen point computed when the action was queued,
                        // and they are written straight into the panel's world position.
                        panel.transform.position = new Vector3(d.x, d.y, 0f);
                        UnityInterface.FindChild<TextMeshProUGUI>(panel, "Text").SetText(d.message);
                        break;
                    }
                case Action.ArrowWorldPos:
                    {
                        GameObject arrow = GetArrow(d.arrowIndex);
                        arrow.transform.position = new Vector3(d.x, d.y, 0f);
                        break;
                    }
                case Action.InvertArrow:
                    {
                        GameObject arrow = GetArrow(d.arrowIndex);
                        // Sets an absolute angle rather than adding to it, so applying it twice
                        // leaves the arrow inverted.
                        arrow.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                        break;
                    }
                case Action.DragArrow:
                    {
                        GameObject arrow = GetArrow(d.arrowIndex);
                        arrow.transform.position = new Vector3(d.x, d.y, 0f);
                        // Turns off the arrow's animator while DragArrow moves it; GetArrow turns
                        // it back on the next time this index is fetched.
                        SetArrowAnim(arrow, false);
                        DragArrow drag = new DragArrow();
                        drag.Set(arrow, new Vector2(d.x, d.y), new Vector2(d.x2, d.y2));
                        // Each drag action adds its own entry, so two drag actions for one index
                        // leave two entries moving the same arrow.
                        _dragArrows.Add(drag);
                        break;
                    }
            }
        }
        // Emptied once every action is laid out, so the next Apply only handles newly queued
        // actions.
        _actions.Clear();
    }

    // ---- Position calculation ----

    static Vector3[] sCorners = new Vector3[4];

    /// <summary>
    /// Maps an anchor to a point on the rectangle (corners 0 bottom-left, 1 top-left, 2 top-right,
    /// 3 bottom-right) and adds the offset. For example, corners from (0,0) to (100,50) with Top
    /// and offset (0,10): the midpoint of (0,50) and (100,50) is (50,50), giving (50,60).
    /// </summary>
    private Vector2 GetAnchoredPosition(OverlayAnchor anchor, Vector3[] corners, float x, float y)
    {
        switch (anchor)
        {
            case OverlayAnchor.Middle:
                return new Vector2((corners[0].x + corners[2].x) / 2f + x,
                                   (corners[0].y + corners[2].y) / 2f + y);
            case OverlayAnchor.Top:
                return new Vector2((corners[1].x + corners[2].x) / 2f + x,
                                   (corners[1].y + corners[2].y) / 2f + y);
            case OverlayAnchor.TopRight:
                return new Vector2(corners[2].x + x, corners[2].y + y);
            case OverlayAnchor.Right:
                return new Vector2((corners[3].x + corners[2].x) / 2f + x,
                                   (corners[3].y + corners[2].y) / 2f + y);
            case OverlayAnchor.BottomRight:
                return new Vector2(corners[3].x + x, corners[3].y + y);
            case OverlayAnchor.Bottom:
                return new Vector2((corners[0].x + corners[3].x) / 2f + x,
                                   (corners[0].y + corners[3].y) / 2f + y);
            case OverlayAnchor.BottomLeft:
                return new Vector2(corners[0].x + x, corners[0].y + y);
            case OverlayAnchor.Left:
                return new Vector2((corners[0].x + corners[1].x) / 2f + x,
                                   (corners[0].y + corners[1].y) / 2f + y);
            case OverlayAnchor.TopLeft:
                return new Vector2(corners[1].x + x, corners[1].y + y);
            // Only values outside the named anchors reach this case, and they get the raw offset
            // as a position.
            default:
                return new Vector2(x, y);
        }
    }

    /// <summary>
    /// For each named anchor, min and max are set to the same point, so the rect keeps its size and
    /// anchoredPosition becomes an offset from that point. An unnamed value leaves the anchors
    /// unchanged.
    /// </summary>
    private void SetAnchoring(GameObject panel, OverlayAnchor anchor = OverlayAnchor.Middle)
    {
        switch (anchor)
        {
            case OverlayAnchor.Middle:
                SetAnchoring(panel, 0.5f, 0.5f, 0.5f, 0.5f);
                break;
            case OverlayAnchor.Top:
                SetAnchoring(panel, 0.5f, 0.5f, 1f, 1f);
                break;
            case OverlayAnchor.TopRight:
                SetAnchoring(panel, 1f, 1f, 1f, 1f);
                break;
            case OverlayAnchor.Right:
                SetAnchoring(panel, 1f, 1f, 0.5f, 0.5f);
                break;
            case OverlayAnchor.BottomRight:
                SetAnchoring(panel, 1f, 1f, 0f, 0f);
                break;
            case OverlayAnchor.Bottom:
                SetAnchoring(panel, 0.5f, 0.5f, 0f, 0f);
                break;
            case OverlayAnchor.BottomLeft:
                SetAnchoring(panel, 0f, 0f, 0f, 0f);
                break;
            case OverlayAnchor.Left:
                SetAnchoring(panel, 0f, 0f, 0.5f, 0.5f);
                break;
            case OverlayAnchor.TopLeft:
                SetAnchoring(panel, 0f, 0f, 1f, 1f);
                break;
        }
    }

    /// <summary>
    /// Both x bounds come before both y bounds. For example, Top passes (0.5, 0.5, 1, 1), which
    /// anchors at the top centre.
    /// </summary>
    private void SetAnchoring(GameObject panel, float minX, float maxX, float minY, float maxY)
    {
        RectTransform rt = panel.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(minX, minY);
        rt.anchorMax = new Vector2(maxX, maxY);
    }

    // ---- Panel / arrow creation ----

    private GameObject GetTutorialPanel()
    {
        // A destroyed panel also compares equal to null under Unity's object equality, so it would
        // be instantiated again.
        if (_tutorialPanel == null)
            _tutorialPanel = Instantiate(TutorialPanelPrefab, this.transform);
        else
            _tutorialPanel.SetActive(true);
        return _tutorialPanel;
    }

    private GameObject GetArrow(int arrowIndex)
    {
        GameObject arrow;
        // First use of an index creates the arrow at the origin under this object and stores it.
        // Later uses reactivate it. Both paths re-enable its animator, undoing a previous drag
        // action's stop.
        if (!_tutorialArrows.TryGetValue(arrowIndex, out arrow))
        {
            arrow = Instantiate(TutorialArrowPrefab, Vector3.zero, Quaternion.identity, this.transform);
            _tutorialArrows[arrowIndex] = arrow;
            SetArrowAnim(arrow, true);
            return arrow;
        }
        SetArrowAnim(arrow, true);
        arrow.SetActive(true);
        return arrow;
    }

    private void SetArrowAnim(GameObject arrow, bool anim)
    {
        // The null check makes this a no-op when no Animator is found under that name.
        Animator a = UnityInterface.FindChild<Animator>(arrow, "Arrow");
        if (a != null)
            a.enabled = anim;
    }

    // ---- Button, canvas and hiding ----

    public void WaitForButtonPress()
    {
        // Looked up once and cached; the button stays visible until Hide.
        if (_button == null)
            _button = UnityInterface.FindChild<Button>(this.gameObject, "Button");
        _button.gameObject.SetActive(true);
    }

    public void MatchTutorialCanvas()
    {
        // Copies the top screen's width/height match value onto this overlay and the lock canvas
        // so all three scale the same way. The top screen must carry a CanvasScaler.
        CanvasScaler cs = ScreenManager.Instance.GetTopScreen().GetComponent<CanvasScaler>();
        this.GetComponent<CanvasScaler>().matchWidthOrHeight = cs.matchWidthOrHeight;
        this.TutorialLocked.matchWidthOrHeight = cs.matchWidthOrHeight;
    }

    public void Hide()
    {
        _buttonPressed = false;
        if (_button == null)
            _button = UnityInterface.FindChild<Button>(this.gameObject, "Button");
        _button.gameObject.SetActive(false);
        if (_tutorialPanel != null)
            _tutorialPanel.SetActive(false);
        // Arrows are hidden and their rotation reset, undoing InvertArrow. Their animators stay in
        // whatever state they were left in until GetArrow fetches them again.
        foreach (KeyValuePair<int, GameObject> kv in _tutorialArrows)
        {
            kv.Value.SetActive(false);
            kv.Value.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        }
        this.gameObject.SetActive(false);
        TutorialLocked.gameObject.SetActive(false);
        // Anything queued but not yet applied is dropped here.
        _actions.Clear();
        _dragArrows.Clear();
    }

    public bool IsButtonPressed() { return _buttonPressed; }
    public void OnButtonPressed() { _buttonPressed = true; }

    /// <summary>
    /// Only arrow index 0 is measured; until that arrow exists, the 100 default is returned.
    /// </summary>
    public float GetArrowHeight()
    {
        GameObject go;
        if (_tutorialArrows.TryGetValue(0, out go))
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt != null)
                return rt.sizeDelta.y;
        }
        return 100f;
    }

    public float GetMessageWidth()
    {
        if (_tutorialPanel != null)
        {
            RectTransform rt = _tutorialPanel.GetComponent<RectTransform>();
            if (rt != null)
                return rt.sizeDelta.x;
        }
        // Defaults are used until the first message action creates the panel.
        return 300f;
    }

    public float GetMessageHeight()
    {
        if (_tutorialPanel != null)
        {
            RectTransform rt = _tutorialPanel.GetComponent<RectTransform>();
            if (rt != null)
                return rt.sizeDelta.y;
        }
        return 150f;
    }

    public float GetMessageOverArrowOffset()
    {
        float arrowHeight = GetArrowHeight();
        float panelHeight = GetMessageHeight();
        // For example, an arrow 100 high and a panel 150 high give 100 + 150 × 0.7 = 205.
        return arrowHeight + panelHeight * 0.7f;
    }

    // ---- Nested types ----

    public enum OverlayAnchor
    {
        Middle = 0,
        Top = 1,
        TopRight = 2,
        Right = 3,
        BottomRight = 4,
        Bottom = 5,
        BottomLeft = 6,
        Left = 7,
        TopLeft = 8,
    }

    private enum Action
    {
        Message = 0,
        MessageWorldPos = 1,
        Arrow = 2,
        ArrowWorldPos = 3,
        DragArrow = 4,
        InvertArrow = 5,
    }

    /// <summary>
    /// Moves an arrow from one screen point to another over and over. Each pass restarts after the
    /// horizontal ease reports completion.
    /// </summary>
    private class DragArrow
    {
        public GameObject arrow;
        private Utils.Ease easeX;
        private Utils.Ease easeY;
        public Vector2 from;
        public Vector2 to;
        private bool done;

        public void Set(GameObject go, Vector2 a, Vector2 b)
        {
            this.arrow = go;
            this.from = a;
            this.to = b;
            Restart();
        }

        private void Restart()
        {
            done = false;
            // Both eases get the same duration argument. Only the x ease has the completion
            // callback, so its end drives the loop.
            easeX = new Utils.Ease(from.x, to.x, 1f, OnDone);
            easeY = new Utils.Ease(from.y, to.y, 1f, null);
        }

        private void OnDone() { done = true; }

        public void Update()
        {
            // Restarts on the call after completion, so the arrow jumps back to the start point.
            if (done) Restart();
            float x = easeX.EaseIn();
            float y = easeY.EaseIn();
            arrow.transform.position = new Vector2(x, y);
        }
    }

    /// <summary>
    /// One queued overlay request. The target object is stored as its RectTransform, so a target
    /// without one is kept as null and the action falls back to the arrow-index or anchored branch.
    /// </summary>
    private struct ActionData
    {
        public Action action;
        public string message;
        public float x, y, x2, y2;
        public RectTransform go;
        public OverlayAnchor anchor;
        public int arrowIndex;

        public ActionData(Action a, string m, float x_, float y_, GameObject g, OverlayAnchor an, int arr)
        {
            this.action = a;
            this.message = m;
            this.x = x_; this.y = y_;
            // With a single point, the end point mirrors the start point.
            this.x2 = x_; this.y2 = y_;
            this.go = g != null ? g.GetComponent<RectTransform>() : null;
            this.anchor = an;
            this.arrowIndex = arr;
        }

        public ActionData(Action a, float x_, float y_, float x2_, float y2_, int arr)
        {
            this.action = a;
            this.message = null;
            this.x = x_; this.y = y_;
            this.x2 = x2_; this.y2 = y2_;
            this.go = null;
            this.anchor = OverlayAnchor.Middle;
            this.arrowIndex = arr;
        }
    }
}
