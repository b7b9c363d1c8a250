/*
 * Provides static entry points that forward input, turn, loading and per-frame calls to the
 * BoardLogic singleton, so callers never need to hold the instance.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

public static class LogicInterface
{
	public static
	void OnTileClicked(int x, int y)
	{
		BoardLogic.Instance.OnTileClicked(x, y);
	}

	public static
	void OnTilesDeselected()
	{
		BoardLogic.Instance.OnTilesDeselected();
	}

	public static
	bool OnBeginDrag(int x, int y)
	{
		// Returns BoardLogic.OnBeginDrag's result unchanged.
		return BoardLogic.Instance.OnBeginDrag(x, y);
	}

	public static
	void OnDrag(int x, int y)
	{
		BoardLogic.Instance.OnDrag(x, y);
	}

	public static
	void OnDrop(int x, int y)
	{
		BoardLogic.Instance.OnDrop(x, y);
	}

	public static
	void CancelDrag()
	{
		BoardLogic.Instance.CancelDrag();
	}

	public static
	void OnButtonClicked(string screen, string button)
	{
	}

	public static
	void OnEndTurn()
	{
		BoardLogic.Instance.EndTurn();
	}

	public delegate void LoadCompleted();

	public static
	void Load(string missionName, LoadCompleted cb)
	{
		// The callback is passed to BoardLogic.Load unchanged.
		BoardLogic.Instance.Load(missionName, cb);
	}

	public static
	void Unload()
	{
		BoardLogic.Instance.Unload();
	}

	public static
	void Update(float dt)
	{
		BoardLogic.Instance.Update(dt);
	}
}
