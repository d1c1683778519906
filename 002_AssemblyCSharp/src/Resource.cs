/*
 * A harvestable tree holding an amount of juice that units draw down through TryConsume. When the
 * juice reaches zero, the tree is hidden and handed to ResourceManager for removal. Initialize
 * resets all per-use state so the object can be reused, and Show then picks the tree and stump
 * animations from the tree's size and winter flag. Access depends on the side the tree is
 * available for and on whether a lock zone around it is locked for the asking side.
 */
using System;
using System.Collections;
using UnityEngine;

public class Resource : MonoBehaviour
{
	private const float _RAYCAST_CACHE_INTERVAL = 1.0f;

	[NonSerialized]
	public PlayerSide availableFor = PlayerSide.Both;
	public float availableJuice;
	public ResourceSize resourceSize;
	private bool _consumed;
	private float _startAvailableJuice;
	public PackedSprite sprite;
	public PackedSprite stumpSprite;
	// Cached local transform for performance
	private Transform _transform;
	private Transform _spriteTransform;
	private Transform _spriteStumpTransform;
	private bool _shakeTreeInProgress = false;
	public Transform treeBody;
	public Transform depthCalculationPoint;
	private bool _isWinterTree;
	private float _lastRaycastCacheTime = 0;
	private LockZone _cachedLockZone;
	/// <summary>
	/// Starts at 10, so ShakeTree does nothing until game time passes 11 seconds; after that,
	/// shakes start at most once per second.
	/// </summary>
	private float startedAnimationTime = 10f;
	
	private void Awake()
	{
		_transform = transform;
		_spriteTransform = sprite.transform;
		_spriteStumpTransform = stumpSprite.transform;
	}
	
	public bool CanPlayerSideUseResources(PlayerSide playerSideToCheck)
	{
		// A tree limited to one side serves only that side, while Both or None serve either side.
		// In every case, a locked lock zone over the tree refuses access.
		if (availableFor == PlayerSide.Left && playerSideToCheck == PlayerSide.Left && !IsTreeIsInsideLockedLockZone(playerSideToCheck))
		{
			return true;
		}
		else if (availableFor == PlayerSide.Right && playerSideToCheck == PlayerSide.Right && !IsTreeIsInsideLockedLockZone(playerSideToCheck))
		{
			return true;
		}
		else if (availableFor == PlayerSide.Both || availableFor == PlayerSide.None)
		{
			if (!IsTreeIsInsideLockedLockZone(playerSideToCheck))
			{
				return true;
			}
			
		}
		
		return false;
	}
	
	private bool IsTreeIsInsideLockedLockZone(PlayerSide playerSideToCheck)
	{
		float time = Time.time;
		// The lock-zone raycast runs at most once a second; between runs the zone found last is
		// asked for the given side.
		float compareTime = _lastRaycastCacheTime + _RAYCAST_CACHE_INTERVAL;
		
		if (time > compareTime)
		{
			// The stamp moves forward by one interval rather than to the current time, so after a
			// long gap several calls in a row raycast again. For example, a stamp of 0 and a time
			// of 5.3 set the stamp to 1, and a call at 5.4 is again past 2.
			_lastRaycastCacheTime = compareTime;
			
			Vector3 dir = Vector3.up;
			// The ray starts 1 unit below the tree and reaches 2 units up, hitting only the
			// LockZones layer.
			Vector3 pos = _transform.position - new Vector3(0, 1, 0);
			RaycastHit hit;
			
			if (Physics.Raycast(pos, dir, out hit, 2, PhysicLayerMask.LockZones)) 
			{
				_cachedLockZone = hit.collider.GetComponent<LockZone>();
			}
			else
			{
				_cachedLockZone = null;
			}
		}
		
		return _cachedLockZone != null && _cachedLockZone.IsLocked(playerSideToCheck);
	}
	  
	public bool IsConsumed 
	{ 
		get { return _consumed; }
	}
	
	public Vector3 GetPosition()
	{
		return _transform.position;
	}
		
	public void Initialize(float juice, ResourceSize newResourceSize, bool isWinterTree, PlayerSide availableForSide)
	{
		_shakeTreeInProgress = false;
		_isWinterTree = isWinterTree;
		// Resetting the cache stamp and zone makes a later check raycast again instead of reusing
		// a lock zone from a previous placement.
		_lastRaycastCacheTime = 0;
		_cachedLockZone = null;
		
		availableJuice = juice;
		_startAvailableJuice = availableJuice;
		resourceSize = newResourceSize;
		
		sprite.Hide(true);
		stumpSprite.Hide(true);
		
		FadeSpriteUtility.ResetFade(sprite);
		FadeSpriteUtility.ResetFade(stumpSprite);
		
		availableFor = availableForSide;
		_consumed = false;
		
		SetSpriteState();
	}
	
	public void Show()
	{
		string treeAnimationName = "";
		
		treeAnimationName = resourceSize.ToString() + "Tree";
		
		if (_isWinterTree)
		{
			treeAnimationName += "Winter";
		}

		sprite.PlayAnim(treeAnimationName);
		
		stumpSprite.PlayAnim(resourceSize.ToString() + "Stump");
		
		sprite.Hide(false);
		stumpSprite.Hide(false);
		
		UpdateDepthPosition();
	}
	
	void Update()
	{
		UpdateDepthPosition();
	}
	
	public void UpdateDepthPosition()
	{
		SceneDepths.SetSceneDepth(treeBody, SceneDepth.AboveGround, depthCalculationPoint.position);
	}
	
	public void ShakeTree(Vector3 chopFromPosition)
	{
		if (Time.time - startedAnimationTime > 1f)
		{
			StartCoroutine(DoShakeTree(chopFromPosition));
			startedAnimationTime = Time.time;
		}
	}
	
	private IEnumerator DoShakeTree(Vector3 chopFromPosition)
	{
		if (!_shakeTreeInProgress)
		{
			_shakeTreeInProgress = true;
			
			float rotationAngle = -4;
			
			// The tree tilts away from the chopper: -4 degrees normally, or +4 when the chop comes
			// from the left of the tree, then it springs back to 0.
			if (chopFromPosition.x < GetPosition().x)
			{
				rotationAngle *= -1;
			}
			
			float rotationTime = 0.1f;
			
			AnimateRotation.Do(sprite.gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(0, rotationAngle, 0), new EZAnimation.Interpolator(EZAnimation.linear), rotationTime, 0, null, null);
			
			yield return new WaitForSeconds(rotationTime);
			
			EZAnimator.StopAnimations(sprite.gameObject);

			AnimateRotation.Do(sprite.gameObject, EZAnimation.ANIM_MODE.To, new Vector3(0, 0, 0), new EZAnimation.Interpolator(EZAnimation.spring), rotationTime, 0, null, null);
		}
		
		yield return new WaitForEndOfFrame();
		
		_shakeTreeInProgress = false;
	}
	
	public float TryConsume(float desiredAmount)
	{
		float usedJuice = 0;
		
		if (_consumed)
		{
			return usedJuice;
		}

		// The new amount is clamped to between 0 and the start amount, and only what was actually
		// removed is returned: 5 available and 8 requested leaves 0, returns 5 and consumes the
		// tree.
		float newJuiceAmount = Mathf.Clamp (availableJuice - desiredAmount, 0, _startAvailableJuice);
		usedJuice = availableJuice - newJuiceAmount;
		availableJuice = newJuiceAmount;
		SetSpriteState();
		
		if (availableJuice <= 0)
		{
			Consume();
		}
		
		return usedJuice;
	}

	private void SetSpriteState()
	{
		if (availableJuice <= 0)
		{
			sprite.Hide(true);
			UpdateDepthPosition();
		}
	}
	
	private void Consume()
	{
		_consumed = true;
		StopAllCoroutines();
		ResourceManager.Current.RemoveResource(this, 2f);
	}
}
