/*
 * Shows an unlock dialog for a unit: the prefab named in the unit's tuning is spawned under
 * RealUnit/UnitMarker, and the banner reads the upper-cased name plus " UNLOCKED". The spawned
 * model lives only while the dialog is enabled, because disabling it destroys the model.
 */
using Newtonsoft.Json.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class UnitUnlock : MonoBehaviour
{
	private GameObject _unitMarker;
	private GameObject _unitGameObject;
	
	private const int UI3D_LAYER = 10;

	
	public void SetUnit(string unitType)
	{
		gameObject.SetActive(true);

		_unitMarker = (GameObject)UnityInterface.FindChild(gameObject, "RealUnit/UnitMarker");

		JObject unitTuning = BoardLogic.Instance.GetUnitTuning(unitType);
		UnityInterface.SpawnPrefab((string) unitTuning["prefab"], Vector3.zero, Quaternion.identity, _unitMarker.transform,
				obj => OnObjectSpawned(_unitMarker, obj));

		string unitName = ((string)unitTuning["name"]).ToUpper();
		UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "BannerBig/title").SetText(unitName + " UNLOCKED");

		ScreenManager.Instance.Header.DisablePlayerButton();
	}

	
	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}
	
	
	/// <summary>
	/// Runs when the spawn completes. It reparents the model, switches any UnitAvatar to UI mode,
	/// moves the whole hierarchy to UI3D_LAYER and zeroes the local pose so the model sits on the
	/// marker.
	/// </summary>
	private void OnObjectSpawned(GameObject parent, object obj)
	{
		_unitGameObject = (GameObject) obj;
		_unitGameObject.transform.SetParent(parent.transform);

		UnitAvatar avatar = _unitGameObject.GetComponent<UnitAvatar>();
		if (avatar != null)
		{
			avatar.SetUIMode();
		}

		Utils.SetLayerRecursive(_unitGameObject, UI3D_LAYER);

		_unitGameObject.transform.localPosition = Vector3.zero;
		_unitGameObject.transform.localRotation = Quaternion.identity;
	}


	void OnDisable()
	{
		if (_unitGameObject != null)
		{
			Destroy(_unitGameObject);
			_unitGameObject = null;
		}
	}
	
	
	public void CloseDialog()
	{
		gameObject.SetActive(false);
		
		// The crates screen is refreshed only if it is on top after closing.
		if (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CratesScreen)
			ScreenManager.Instance.CratesScreen.OnRefresh();
	}
}
