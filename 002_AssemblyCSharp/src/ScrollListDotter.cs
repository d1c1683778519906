/*
 * Draws one page dot per scroll-list item and lights the dot nearest the current scroll position
 * every frame. Setup is called once the list is filled; it rebuilds the dots and centres the row
 * around the position recorded on the first call.
 */
using UnityEngine;

public class ScrollListDotter : MonoBehaviour
{
	public UIScrollList uiScrollList;
	public GameObject scrollDotPrefab;
	public Transform scrollDotsPosition;
	public float dotSpacing;
	PackedSprite[] _scrollDots;
	public int numberOfDots;

	Vector3 _dotsStartLocalPosition;
	bool _dotsStartLocalPositionRecorded;

	bool _loaded;
	
	int _lastNumberOfItemsInList;
		
	public void Setup()
	{
		// The start position is recorded only once, so repeated Setup calls don't stack the
		// centring offset.
		if (!_dotsStartLocalPositionRecorded)
		{
			_dotsStartLocalPosition = scrollDotsPosition.localPosition;
			_dotsStartLocalPositionRecorded = true;
		}
		_lastNumberOfItemsInList = uiScrollList.Count;
		
		ResetAndSetupDots();
		
		_lastNumberOfItemsInList = uiScrollList.Count;
	}
	
	void ResetAndSetupDots()
	{
		Reset();
		
		numberOfDots = uiScrollList.Count;
		_scrollDots = new PackedSprite[numberOfDots];
		
		float dotWidth = 0f;
		for (int i=0; i<numberOfDots; ++i)
		{
			PackedSprite scrollDotClone = InstantiateUtility.Instantiate<PackedSprite>(scrollDotPrefab, false);
			
			scrollDotClone.transform.parent = scrollDotsPosition;
			// Dots are spaced along x; with spacing 2, three dots sit at 0, 2 and 4.
			scrollDotClone.transform.localPosition = new Vector3(dotSpacing * i, 0f, 0f);
			_scrollDots[i] = scrollDotClone;
			scrollDotClone.name = "ScrollDot " + i;
			
			dotWidth = scrollDotClone.width;
		}
		
		Vector3 dotsPos = _dotsStartLocalPosition;
		// The row shifts left by half of the dot width times the count, using the last clone's
		// width. With no items the row stays at its start position.
		dotsPos.x += -dotWidth * numberOfDots * 0.5f;
		scrollDotsPosition.localPosition = dotsPos;
		
		_loaded = true;
	}
	
	void Reset()
	{
		_loaded = false;
		if (_scrollDots != null)
		{
			for (int i=_scrollDots.Length - 1; i>=0; --i)
			{
				UnityEngine.Object.Destroy(_scrollDots[i].gameObject);
			}
			_scrollDots = new PackedSprite[0];
		}
	}
	
	void Update()
	{
		// Dots animate only after a rebuild, because Reset clears _loaded.
		if (_loaded)
		{
			int index = GetActiveIndex();
			
			for (int i=0; i<numberOfDots; ++i)
			{
				if (i == index)
				{
					_scrollDots[i].PlayAnim("On");
				}
				else
				{
					_scrollDots[i].PlayAnim("Off");
				}
			}
		}
	}
	
	public int GetActiveIndex()
	{
		// The scroll position is scaled by the last index and rounded to the nearest dot. For
		// example, 5 dots at position 0.6 give floor(2.4 + 0.5) = 2.
		int index = Mathf.FloorToInt(((numberOfDots - 1) * uiScrollList.ScrollPosition) + 0.5f);
		return index;
	}
	
	public bool IsOnLastIndex()
	{
		if (GetActiveIndex() == numberOfDots-1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
