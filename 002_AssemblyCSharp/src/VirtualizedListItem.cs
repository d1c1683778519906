using System;
using UnityEngine;

/// <summary>
/// One row of a VirtualizedScrollList. It holds the row's data and shows it in a display built
/// from the row prefab, as a child of this item; the update callback fills the display from the
/// data.
/// </summary>
public class VirtualizedListItem : MonoBehaviour
{
	private object _data;
	private string _key;
	private Action<GameObject, object, string> _updateDisplayItemCallback;
	private GameObject _displayItem;

	public void Initialize(object data, GameObject rowDisplayPrefab, string key, Action<GameObject, object, string> updateDisplayItemCallback)
	{
		_data = data;
		_key = key;
		_updateDisplayItemCallback = updateDisplayItemCallback;

		_displayItem = InstantiateUtility.Instantiate(rowDisplayPrefab, false);
		_displayItem.transform.parent = transform;
		_displayItem.transform.localPosition = Vector3.zero;

		TryUpdateDisplayItem();
	}

	/// <summary>
	/// Refills the display from the data; does nothing once the display is removed.
	/// </summary>
	public void TryUpdateDisplayItem()
	{
		if (_displayItem != null)
		{
			_updateDisplayItemCallback(_displayItem, _data, _key);
		}
	}

	/// <summary>
	/// Destroys the display; the item itself stays.
	/// </summary>
	public void Remove()
	{
		if (_displayItem != null)
		{
			InstantiateUtility.Destroy(_displayItem);
			_displayItem = null;
		}
	}
}
