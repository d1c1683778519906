// Stand-in for EZ GUI's scroll list (IUIListObject, UIListItemContainer, UIScrollList): the list holds its items and a 0-1 scroll position.
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	// The project's own additions for its virtualized lists.
	public bool customSize;
	public float customHeight;
	public MonoBehaviour virtualizedListItemScript;
	public MonoBehaviour virtualizedListItem;
}

public class UIScrollList : MonoBehaviour
{
	public float extraEndSpacing;
	public bool controlIsEnabled = true;
	readonly List<IUIListObject> items = new List<IUIListObject>();
	float scrollPos;
	// A timed scroll (ScrollToItem): from, to, start time, duration and easing.
	float scrollFrom, scrollTo, scrollStart, scrollTime;
	EZAnimation.Interpolator scrollInterp;

	public int Count { get { return items.Count; } }

	public float ScrollPosition
	{
		get { return scrollPos; }
		set
		{
			scrollInterp = null;
			scrollPos = Mathf.Clamp01(value);
		}
	}

	public void ScrollListTo(float pos) { ScrollPosition = pos; }

	public void ScrollToItem(int index, float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		// The target comes from the index alone (index 2 of 5 items gives 2/4 = 0.5), where EZ GUI
		// places the list by the items' laid-out positions.
		float to = items.Count > 1 ? Mathf.Clamp01((float)index / (items.Count - 1)) : 0f;
		if (scrollTime <= 0f)
		{
			ScrollPosition = to;
			return;
		}
		scrollFrom = scrollPos;
		scrollTo = to;
		scrollStart = EZAnimator.Now;
		this.scrollTime = scrollTime;
		scrollInterp = EZAnimation.GetInterpolator(easing);
	}

	public void AddItem(IUIListObject item)
	{
		items.Add(item);
		item.transform.parent = transform;
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			foreach (IUIListObject item in items)
			{
				Destroy(item.gameObject);
			}
		}
		items.Clear();
	}

	public void UpdateCamera() { }

	void Update()
	{
		if (scrollInterp == null)
		{
			return;
		}
		float t = EZAnimator.Now - scrollStart;
		if (t >= scrollTime)
		{
			ScrollPosition = scrollTo;
		}
		else
		{
			scrollPos = scrollInterp(t, scrollFrom, scrollTo - scrollFrom, scrollTime);
		}
	}
}
