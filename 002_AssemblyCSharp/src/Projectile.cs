/*
 * Flies one projectile from a start point to a fixed position or a moving transform over a set
 * travel time along an arc, then applies damage, plays a hit sound and may destroy itself. Both
 * Fire methods reset state through Initialize, copy their arguments into fields and start the
 * MoveProjectile coroutine, which reads those fields every frame. Damage is dealt only when a
 * target unit was given.
 */
using System.Collections;
using UnityEngine;

public class Projectile : MonoBehaviour
{
	private static float PROJECTILE_Y_VALUE = 2f;
	private static float PROJECTILE_Y_VALUE_JUST_ABOVE_GROUND = 0.0001f;
	
	public Transform projectileRotationTransform;
	public PackedSprite sprite;
	public ParticleSystem trailParticleSystem;
	
	private Vector3 _fireFromPosition;
	private Transform _targetTransform;
	private Vector3 _targetPosition;
	private float _trajectoryHeight;
	private float _travelTime;
	private bool _autoDestruct;
	private bool _shootsAtMovingTarget;
	private Transform _transform;
	private DamageInfo _projectileDamage;
	private UnitBase _damageFrom;
	private UnitBase _targetUnit;
	private AttackZone _targetAttackZone;
	private bool _dealsDamage;
	public GameSounds soundOnHit = GameSounds.None;

	private void Awake()
	{
		_transform = transform;
	}
	
	/// <summary>
	/// Clears damage state from any earlier flight, so the same object can be fired again without
	/// carrying over a previous target.
	/// </summary>
	private void Initialize()
	{
		sprite.Hide(false);
		sprite.RevertToStatic();
		_dealsDamage = false;
		_projectileDamage = DamageInfo.zero;
		_damageFrom = null;
		_targetUnit = null;
		_targetAttackZone = null;
	}
	
	public void CleanupAndDestroy()
	{
		// Stops the flight coroutine first, so it cannot move the object or deal damage after the
		// object is handed to InstantiateUtility.Destroy.
		StopAllCoroutines();
		InstantiateUtility.Destroy(gameObject);
	}
	
	public void FireAtMovingObject(Vector3 fireFromPosition, Transform targetTransform, float trajectoryHeight, float travelTime, bool autoDestruct, DamageInfo projectileDamage, UnitBase damageFrom, UnitBase targetUnit, AttackZone targetAttackZone)
	{
		Initialize();
		_projectileDamage = projectileDamage;
		_damageFrom = damageFrom;
		_targetUnit = targetUnit;
		_targetAttackZone = targetAttackZone;
		if (_targetUnit != null)
		{
			_dealsDamage = true;
		}
		_shootsAtMovingTarget = true;
		_targetPosition = Vector3.zero;
		_fireFromPosition = fireFromPosition;
		_targetTransform = targetTransform;
		_trajectoryHeight = trajectoryHeight;
		_travelTime = travelTime;
		_autoDestruct = autoDestruct;
		StartCoroutine(MoveProjectile());
	}
	
	public void FireAtPosition(Vector3 fireFromPosition, Vector3 targetPosition, float trajectoryHeight, float travelTime, bool autoDestruct)
	{
		FireAtPosition(fireFromPosition, targetPosition, trajectoryHeight, travelTime, autoDestruct, DamageInfo.zero, null, null, null);
	}
	
	public void FireAtPosition(Vector3 fireFromPosition, Vector3 targetPosition, float trajectoryHeight, float travelTime, bool autoDestruct, DamageInfo projectileDamage, UnitBase damageFrom, UnitBase targetUnit, AttackZone targetAttackZone)
	{
		Initialize();
		_projectileDamage = projectileDamage;
		_damageFrom = damageFrom;
		_targetUnit = targetUnit;
		_targetAttackZone = targetAttackZone;
		if (_targetUnit != null)
		{
			_dealsDamage = true;
		}
		_shootsAtMovingTarget = false;
		_targetTransform = null;
		_fireFromPosition = fireFromPosition;
		_targetPosition = targetPosition;
		_trajectoryHeight = trajectoryHeight;
		_travelTime = travelTime;
		_autoDestruct = autoDestruct;
		StartCoroutine(MoveProjectile());
	}
	
	private IEnumerator MoveProjectile()
	{
		float startTime = Time.time;
		float endTime = startTime + _travelTime;
		float elapsedTime = Time.time - startTime;
		float progress = elapsedTime / _travelTime;
		
		if (_shootsAtMovingTarget)
		{
			// Sampled once before the loop. Inside the loop the position is refreshed only while
			// the target transform still exists, so a destroyed target leaves the projectile
			// flying to its last known position.
			_targetPosition = _targetTransform.position;
		}
		
		bool lastPositionUpdated = false;
		Vector3 lastPosition = Vector3.zero;
		
		bool spriteHidden = false;
		if (trailParticleSystem != null && MelneVelManager.IsLoaded)
		{
			trailParticleSystem.Play();
		}
		bool hasChangedYIndex = false;
		while (elapsedTime <= _travelTime)
		{
			// The first frame is drawn hidden because its rotation is computed against
			// lastPosition, which is still zero; from the second frame on the sprite is shown
			// again.
			if (!lastPositionUpdated)
			{
				sprite.Hide(true);
				spriteHidden = true;
			}
			else if (spriteHidden)
			{
				sprite.Hide(false);
				spriteHidden = false;
			}

			if (_shootsAtMovingTarget && _targetTransform != null)
			{
				_targetPosition = _targetTransform.position;
			}
			
			Vector3 fireToPosition = _targetPosition;
			progress = elapsedTime / _travelTime;
			
			Vector3 currentPosition = Vector3.Lerp(_fireFromPosition, fireToPosition, progress);
			// The arc is added on z and peaks at the midpoint: with height 2 and progress 0.5,
			// sin(0.5 * PI) = 1 adds the full 2, while progress 0 or 1 adds nothing.
			currentPosition.z += _trajectoryHeight * GetHeightRatio(_fireFromPosition, fireToPosition) * Mathf.Sin(Mathf.Clamp01(progress) * Mathf.PI);
			
			Vector3 relativeVector = Vector3.zero;
			
			relativeVector = lastPosition - currentPosition;
			
			lastPositionUpdated = false;
			
			// Atan2 of the vector pointing back toward the previous frame's position gives the
			// yaw, in degrees, for projectileRotationTransform.
			float angle = Mathf.Atan2(relativeVector.x, relativeVector.z) * Mathf.Rad2Deg;
			if (projectileRotationTransform != null)
			{
				projectileRotationTransform.rotation = Quaternion.Euler(0, angle, 0);
			}
			
			//Fix for z y mixup, ideal fix would be that trace direction would calculate right y vector...
			if (elapsedTime <= _travelTime-0.1f)
			{
				currentPosition.y = PROJECTILE_Y_VALUE;
			}
			else if (!hasChangedYIndex)
			{
				currentPosition.y = PROJECTILE_Y_VALUE_JUST_ABOVE_GROUND;
			}
			
			
			lastPosition = currentPosition;
			
			lastPositionUpdated = true; 
			
			_transform.position = currentPosition;
			
			// Elapsed time advances after the position is set, so the first frame uses progress 0
			// and the loop ends once elapsed time passes the travel time.
			elapsedTime += Time.deltaTime;
			
			yield return null;
		}
		
		if (_dealsDamage)
		{
			LivingUnit damageFromOffensiveUnit = null;
			if (_damageFrom is LivingUnit)
			{
				damageFromOffensiveUnit = _damageFrom as LivingUnit;
				// A LivingUnit attacker with no custom attack, or with it disabled, deals normal
				// damage to the target. In NormalAndCustomAttack mode the custom attack applies
				// the damage instead, and any other mode deals none from here.
				if (damageFromOffensiveUnit.customAttack == null || damageFromOffensiveUnit.customAttackMode == CustomAttackMode.Disabled)
				{
					_targetUnit.Damage(_projectileDamage.baseDamage, _projectileDamage.piercingDamage, _projectileDamage.critt, _damageFrom, _targetAttackZone);
				}
				else if (damageFromOffensiveUnit.customAttackMode == CustomAttackMode.NormalAndCustomAttack)
				{
					damageFromOffensiveUnit.customAttack.Damage(_damageFrom, _targetUnit, _projectileDamage.baseDamage, _projectileDamage.piercingDamage, _projectileDamage.critt, _targetAttackZone);
				}
			}
			else
			{
				MsgBox.DebugShow("TODO! Add support for non offensive units to do projectile damage  using the projectile!");
			}
		}
		
		if (soundOnHit != GameSounds.None)
		{
			SoundManager.Current.Play(soundOnHit);
		}
		
		// Only projectiles fired with autoDestruct remove themselves; the others stay at the point
		// where they landed.
		if (_autoDestruct)
		{
			CleanupAndDestroy();
		}
	}
	
	public static float GetHeightRatio(Vector3 fromPosition, Vector3 toPosition)
	{
		return 1f; //returning static 1 since now height is equal for all distances
	}
}
