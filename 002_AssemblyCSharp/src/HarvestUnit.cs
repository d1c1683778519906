/*
 * Runs a worker that gathers resources and carries them back, driven by a state machine whose
 * states cover searching, harvesting, returning, fighting, death, despawn and getting unstuck.
 * InitializeHarvestUnit loads its carry, range and cooldown values from the active settings,
 * initializes it as a living unit and starts the resource search. The states read the values
 * exposed here and the targetResource field.
 */
using UnityEngine;

public class HarvestUnit : LivingUnit
{
    private float _resourceCurrentCarryAmount;

    /// <summary>
    /// Defaults that InitializeHarvestUnit overwrites from the unit's settings.
    /// </summary>
    private float _resourceConsumeAmount = 3.0f;
    private float _resourceMaxCarryAmount = 30.0f;

    private float _harvestRange = 1.0f;
    private float _harvestCooldown = 1.0f;
    private float _resourceDetectRange = 3.0f;

    [HideInInspector]
    public Resource targetResource;

    public float ResourceConsumeAmount
    {
        get
        {
            return _resourceConsumeAmount;
        }
    }

    public float ResourceCurrentCarryAmount
    {
        get
        {
            return _resourceCurrentCarryAmount;
        }
        set
        {
            _resourceCurrentCarryAmount = value;
        }
    }

    /// <summary>
    /// The upgrade multiplier applies only when it is above zero: 30 with a multiplier of 1.5 gives
    /// 45, while zero or a negative value leaves 30.
    /// </summary>
    public float ResourceMaxCarryAmount
    {
        get
        {
            float returnValue = _resourceMaxCarryAmount;

            if (_activeUnitUpgradeSettings != null)
                if (_activeUnitUpgradeSettings.harvestMaxCarryAmountMultiplier > 0)
                {
                    returnValue = returnValue * _activeUnitUpgradeSettings.harvestMaxCarryAmountMultiplier;
                }

            return returnValue;
        }
    }

    public float HarvestRange
    {
        get
        {
            return _harvestRange;
        }
    }

    public float HarvestCooldown
    {
        get
        {
            return _harvestCooldown;
        }
    }

    public float ResourceDetectRange
    {
        get
        {
            return _resourceDetectRange;
        }
    }

    private void Awake()
    {
        stateManager = StateManager.Create(this, false, new State[] { 
            new Idle(this),
            new LookingForResources(this),
            new HarvestResource(this),
            new ReturnHarvestToBase(this),
            new LookingForWinningPosition(this),
            new AttackingEnemy(this),
            new Dead(this),
            new Despawn(this),
			new Unstucking(this)
        });
        // Calls the base Awake overload once the state machine exists.
        Awake(false);
    }

    public void InitializeHarvestUnit(Player ownedByPlayer, UnitUpgradeSettings unitUpgradeSettings)
    {
        var settings = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(unitType);
        _resourceConsumeAmount = settings.resourceConsumeAmount;
        // Clears the load and target so a reused harvester starts empty.
        _resourceCurrentCarryAmount = 0f;
        _resourceMaxCarryAmount = settings.resourceMaxCarryAmount;
        _harvestRange = settings.harvestRange;
        _harvestCooldown = settings.harvestCooldown;
        _resourceDetectRange = settings.resourceDetectRange;
        targetResource = null;

        this.InitializeLivingUnit(ownedByPlayer, false, unitUpgradeSettings, false);

        attacksBarricades = false;

        // Passes through Idle and then starts the resource search.
        stateManager.GoToState<Idle>();
        stateManager.GoToState<LookingForResources>();
    }

    public bool HasHarvestableTarget()
    {
        if (targetResource != null && !targetResource.IsConsumed)
        {
            return true;
        }

        return false;
    }

    public void WalkingWithLumberAnimation()
    {
        if (currentAnimation != UnitAnimation.Walking && unitSprite != null)
        {
            // Random.Range with integers excludes its upper bound, so an 8-frame animation starts
            // on frames 0 to 6. The frame count comes from the colour-suffixed name, while
            // SetAnimation gets the name without the colour.
            var frameNo = Random.Range(0, unitSprite.GetAnim(unitType + "LumberRun" + ownedByPlayer.PlayerColor.ToString()).GetFrameCount() - 1);
            SetAnimation(unitType + "LumberRun", frameNo);
            currentAnimation = UnitAnimation.Walking;
        }
    }

    public void SetTargetResource(Resource resource)
    {
        targetResource = resource;
    }

    /// <summary>
    /// Replaces the base capacity; the upgrade multiplier in ResourceMaxCarryAmount still applies
    /// on top of it.
    /// </summary>
    public void OverrideMaxCarryAmountTutorial(float newMaxCarryAmount)
    {
        _resourceMaxCarryAmount = newMaxCarryAmount;
    }
}
