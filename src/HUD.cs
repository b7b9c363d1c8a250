/*
 * Forwards pointer events to the GameBoard fetched in Start: a press becomes a click, and drag
 * begin, move and end become the board's drag calls.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HUD : MonoBehaviour,
    IPointerDownHandler,
    IBeginDragHandler,
    IDragHandler,
    IDropHandler,
    IEndDragHandler  {
    private static HUD _instance;
    GameBoard _board;

    public static HUD Instance { get { return _instance; } }

    void Awake()
    {
        _instance = this;
    }

    void Start() {
        _board = GameBoard.Instance;
    }

    public void OnPointerClick(PointerEventData eventData) {
        throw new Exception("OnPointerClick");
    }

    public void OnDrag(PointerEventData eventData) {
        _board.OnDrag(eventData.position);
    }

    public void OnDrop(PointerEventData eventData) {
        _board.OnDrop(eventData.position);
    }

    /// <summary>
    /// Starts the drag at the tile first pressed.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {
        _board.OnBeginDrag(eventData.pressPosition);
    }

    /// <summary>
    /// The board clears its drag flag on the first drop, so this second call does nothing.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        _board.OnDrop(eventData.position);
    }

    public void OnPointerDown(PointerEventData eventData) {
        _board.OnClick(eventData.pressPosition);
    }
}
