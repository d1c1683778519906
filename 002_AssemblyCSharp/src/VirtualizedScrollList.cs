/*
 * Builds scroll-list rows as new container objects, each holding a VirtualizedListItem with its
 * data item, row prefab, key and the shared update callback. Initialize should run before items
 * are added, since the default height and the callback are read from it at add time. A coroutine
 * samples the scroll position every 0.1 seconds, and IsScrollListMoving reports whether the last
 * sample moved past a small threshold. Clear empties the UI list, removes and destroys every item,
 * and resets the item list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class VirtualizedScrollList : MonoBehaviour
{
    public GameObject rowDisplayPrefab;
    public RowDisplayPrefabBind[] additionalRowDisplayPrefabs;
    public UIScrollList scrollList;

    /// <summary>
    /// Passed to each item when it is added, so items added before Initialize get the value held at
    /// that moment.
    /// </summary>
    private Action<GameObject, object, string> _updateDisplayItemCallback;
    private float _itemHeight;
    private float _lastScrollPosition;
    /// <summary>
    /// Absolute change in scroll position between the last two 0.1-second samples.
    /// </summary>
    private float _lastScrollDistance;

    private List<VirtualizedListItem> _listItems = new List<VirtualizedListItem>();

    private void Start()
    {
        StartCoroutine(CalculateIsScrollListMoving());
    }

    public void Initialize(float itemHeight, Action<GameObject, object, string> updateDisplayItemCallback)
    {
        _itemHeight = itemHeight;
        _updateDisplayItemCallback = updateDisplayItemCallback;
    }

    public void UpdateAllDisplayItems()
    {
        foreach (var virtualizedListItem in _listItems)
        {
            virtualizedListItem.TryUpdateDisplayItem();
        }
    }

    public List<VirtualizedListItem> GetAllDisplayItems()
    {
        return _listItems;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// The first binding whose key matches wins; if none matches, the call only logs and no row is
    /// added.
    /// </summary>
    public void AddItem(object item, string prefabKey, float itemHeight)
    {
        foreach (var rowDisplayPrefabBind in additionalRowDisplayPrefabs)
            if (rowDisplayPrefabBind.key.Equals(prefabKey))
            {
                AddItem(item, rowDisplayPrefabBind.prefab, prefabKey, itemHeight);
                return;
            }
        
        Debug.Log("Could not find prefab for key: "+prefabKey);
    }

    /// <summary>
    /// Uses the default height stored by Initialize.
    /// </summary>
    public void AddItem(object item, string prefabKey)
    {
        AddItem(item, prefabKey, _itemHeight);
    }

    /// <summary>
    /// Uses the default rowDisplayPrefab with a null key.
    /// </summary>
    public void AddItem(object item)
    {
        AddItem(item, rowDisplayPrefab, null, _itemHeight);
    }

    public void AddItem(object item, float itemHeight)
    {
        AddItem(item, rowDisplayPrefab, null, itemHeight);
    }

    /// <summary>
    /// All public AddItem overloads end here. The item is stored in _listItems before its container
    /// is handed to scrollList.
    /// </summary>
    private void AddItem(object item, GameObject prefab, string key, float itemHeight)
    {
        var cont = new GameObject("Item");
        var uiListItemContainer = cont.AddComponent<UIListItemContainer>();
        var virtualizedListItem = cont.AddComponent<VirtualizedListItem>();

        uiListItemContainer.customSize = true;
        uiListItemContainer.customHeight = itemHeight;
        uiListItemContainer.virtualizedListItemScript = virtualizedListItem;
        uiListItemContainer.virtualizedListItem = virtualizedListItem;
        virtualizedListItem.Initialize(item, prefab, key, _updateDisplayItemCallback);
        _listItems.Add(virtualizedListItem);
        scrollList.AddItem((IUIListObject)uiListItemContainer);
    }

    public void Clear()
    {
        scrollList.ClearList(false);
        foreach (var virtualizedListItem in _listItems)
        {
            // Each item's Remove runs before its GameObject is destroyed.
            virtualizedListItem.Remove();
            Destroy(virtualizedListItem.gameObject);
        }
        _listItems.Clear();
    }

    private IEnumerator CalculateIsScrollListMoving()
    {
        while (true)
        {
            var currentScrollPosition = scrollList.ScrollPosition;
            // Example: a position of 0.40, then 0.43 one sample later, gives a distance of 0.03.
            var currentScrollDistance = Mathf.Abs(_lastScrollPosition - currentScrollPosition);

            _lastScrollPosition = currentScrollPosition;
            _lastScrollDistance = currentScrollDistance;

            yield return new WaitForSeconds(.1f);
        }
    }

    public bool IsScrollListMoving()
    {
        // The threshold is 0.005 per sample, so the 0.03 from the example counts as moving.
        if (_lastScrollDistance > 5E-3f) return true;
        return false;
    }
}
