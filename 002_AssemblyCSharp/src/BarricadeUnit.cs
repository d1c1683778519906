using UnityEngine;

/// <summary>
/// Destructible barricade whose setup comes from a BarricadeSettings component on its parent.
/// </summary>
public class BarricadeUnit : UnitBase
{
	[NotEditable("Set at runtime", typeof(BarricadeSettings))]
	public BarricadeSettings barricadeSettings;

	public PackedSprite		barricadeHorizontalSprite;
	public PackedSprite		barricadeVerticalSprite;

	public PackedSprite		barricadeHorizontalDestroyedSprite;
	public PackedSprite		barricadeVerticalDestroyedSprite;

	[HideInInspector]
	public bool				isHorizontal = false;
	private PackedSprite	_barricadePs;
	private PackedSprite	_barricadeDestroyedPs;

	[HideInInspector]
	public Obstacle			barricadeObstacle;
	
	[HideInInspector]
	public bool				shouldBeFoundInStraightDirection = false;
	
	public Transform		depthCalculationPositionVertical;
	public Transform		depthCalculationPositionHorizontal;
	public Transform		attackZonesHolder;

	[HideInInspector]
	public PlayerSide 		ownedByPlayerSide = PlayerSide.Right;
	
	[HideInInspector]
	public float			barricadeHealth = 300f;
	
	private bool			_initialized = false;

		void Start()
		{
		}

	public void InitializeBarricadeUnit()
	{
		// Settings, depth, zone rotation and health bar are set only once; health, owner, sprites
		// and obstacle are reset on every call.
		if (!_initialized)
		{
			barricadeSettings = this._transform.parent.GetComponent<BarricadeSettings>();

			if(barricadeSettings.barricadeObstacle == null)
			{
				MsgBox.Show("Doh! You must set the barricade obstacle object in your barricade settings script!");
			}

			barricadeObstacle = barricadeSettings.barricadeObstacle;

			if (barricadeSettings == null)
			{
				MsgBox.DebugShow("You fool! Add BarricadeSettings! Put the script on the parent of this barricade.");
			}
			
			ownedByPlayerSide = barricadeSettings.ownedByPlayerSide;
			isHorizontal = barricadeSettings.isHorizontal;
		
			if (isHorizontal)
			{
				SceneDepths.SetSceneDepth(transform, SceneDepth.AboveGround, depthCalculationPositionHorizontal.position);
			}
			else
			{
				SceneDepths.SetSceneDepth(transform, SceneDepth.AboveGround, depthCalculationPositionVertical.position);
			}
			
			if (isHorizontal)
			{
				// Horizontal barricades turn their attack zones 90 degrees to fit the rotated
				// shape.
				attackZonesHolder.transform.localRotation = Quaternion.Euler(0, 90, 0);
			}

			shouldBeFoundInStraightDirection = barricadeSettings.shouldBeFoundInStraightDirection;

			// give the barricade a health bar
			healthBar = InstantiateUtility.Instantiate<UnitHealthBar>(UnitManager.Current.healthBarPrefab, false);

		}
		
		// setup health for barricade	
		SetMaxHealth(CRGameSettingsManager.Current.GetActiveGameSettings().gamePlayerSettings.maxBarricadeHealth, true);
		
		barricadeObstacle.obstacleType = barricadeSettings.obstacleType;
		
		InitializeUnitBase( PlayerManager.Current.GetPlayerOnSide( ownedByPlayerSide ) );
		
		// hide the sprite that's not needed, and use the correct barricade sprite
		barricadeHorizontalDestroyedSprite.Hide(true);
		barricadeVerticalDestroyedSprite.Hide(true);

		// Only the sprite pair for the current orientation stays in use; the other normal sprite
		// and both destroyed sprites stay hidden until Kill.
		if (isHorizontal)
		{
			_barricadePs = barricadeHorizontalSprite;
			_barricadeDestroyedPs = barricadeHorizontalDestroyedSprite;
			barricadeVerticalSprite.Hide(true);
		}
		else
		{
			_barricadePs = barricadeVerticalSprite;
			_barricadeDestroyedPs = barricadeVerticalDestroyedSprite;
			barricadeHorizontalSprite.Hide(true);
		}

		// use correct barricade looks
		if (ownedByPlayerSide == PlayerSide.None || ownedByPlayerSide == PlayerSide.Both)
		{
			_barricadePs.RevertToStatic();
			_barricadeDestroyedPs.RevertToStatic();
		}
		// If the owning side's player color is blue, use the blue sprite
		else if((ownedByPlayerSide == PlayerSide.Left && AppManager.Current.leftPlayerColor == PlayerColor.Blue) ||
              (ownedByPlayerSide == PlayerSide.Right && AppManager.Current.rightPlayerColor == PlayerColor.Blue))
		{
			_barricadePs.PlayAnim("Blue");
		}
		// If the owning side's player color is red, use the red sprite
		else if((ownedByPlayerSide == PlayerSide.Left && AppManager.Current.leftPlayerColor == PlayerColor.Red) ||
              (ownedByPlayerSide == PlayerSide.Right && AppManager.Current.rightPlayerColor == PlayerColor.Red))
		{
			_barricadePs.PlayAnim("Red");
		}

		// Set the ignored by side properly, since this isn't being handled automatically somehow.
		if (ownedByPlayerSide == PlayerSide.Left)
		{
			barricadeObstacle.ignoredBySide = PlayerSide.Right;
		}
		else if (ownedByPlayerSide == PlayerSide.Right)
		{
			barricadeObstacle.ignoredBySide = PlayerSide.Left;
		}
		else if (ownedByPlayerSide == PlayerSide.None)
		{
			barricadeObstacle.ignoredBySide = PlayerSide.Both;
		}
		else if (ownedByPlayerSide == PlayerSide.Both)
		{
			barricadeObstacle.ignoredBySide = PlayerSide.None;
		}
		
		
		barricadeObstacle.Initialize();

		_initialized = true;
	}
	
	public override AttackZone GetAttackZone(UnitBase forUnit)
	{
		// we need to return any free zone that's NOT already in use - not all zones are needed if enemies are close to each other
		AttackZone bestZone = AttackZoneUtility.GetFreeOrClosestAttackZoneByGroup(forUnit, attackZones);
		return bestZone;
	}

	/// <summary>
	/// Swaps to the destroyed sprite, drops to ground depth and switches off the obstacle before
	/// base.Kill, so the wreck no longer blocks movement.
	/// </summary>
	public override void Kill(UnitBase killedBy)
	{
		// use correct barricade looks
		if (ownedByPlayerSide == PlayerSide.None || ownedByPlayerSide == PlayerSide.Both)
		{
			_barricadeDestroyedPs.RevertToStatic();
		}
		// If the owning side's player color is blue, use the blue sprite
		else if((ownedByPlayerSide == PlayerSide.Left && AppManager.Current.leftPlayerColor == PlayerColor.Blue) ||
           		(ownedByPlayerSide == PlayerSide.Right && AppManager.Current.rightPlayerColor == PlayerColor.Blue))
		{
			_barricadeDestroyedPs.PlayAnim("Blue");
		}
		// If the owning side's player color is red, use the red sprite
		else if((ownedByPlayerSide == PlayerSide.Left && AppManager.Current.leftPlayerColor == PlayerColor.Red) ||
           		(ownedByPlayerSide == PlayerSide.Right && AppManager.Current.rightPlayerColor == PlayerColor.Red))
		{
			_barricadeDestroyedPs.PlayAnim("Red");
		}

		_barricadePs.Hide(true);
		_barricadeDestroyedPs.Hide(false);

		if (isHorizontal)
		{
			SceneDepths.SetSceneDepth(transform, SceneDepth.OnGround, depthCalculationPositionHorizontal.position);
		}
		else
		{
			SceneDepths.SetSceneDepth(transform, SceneDepth.OnGround, depthCalculationPositionVertical.position);
		}
		
		barricadeObstacle.TurnOff();
		
		base.Kill(killedBy);
	}
}
