/*
 * Shows this object and hands a unit type to its child UnitListWidget, which is looked up by name
 * once and cached.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UnitToSpawn : MonoBehaviour
{
	private UnitListWidget _widget;

	public void SetUnit(string unitType)
	{
		gameObject.SetActive(true);

		if (_widget == null)
		{
			_widget = UnityInterface.FindChild<UnitListWidget>(gameObject, "UnitListWidget");
		}
		_widget.SetUnit(unitType);
	}


	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
