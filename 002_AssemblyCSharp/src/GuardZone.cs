/*
 * Marks a ground spot that one living unit can claim and then guard, and tints it in the owning
 * player's colour. ReserveForGuard claims a free zone and starts the pulsing in-use sprite,
 * SetToGuarded switches to steady in-use and reports to achievements, and ReleaseGuard or
 * UnreserveForGuard clear the claim and show the empty sprite. Initialize must run after Awake
 * because it restores the scale that Awake caches.
 */
using UnityEngine;

public class GuardZone : MonoBehaviour
{
    [NotEditable("Set at runtime", typeof(UnitBase))]
    public LivingUnit reservedBy;

    public GuardSettings guardSettings;

    private Transform _transform;
    public PlayerSide ownedBy;
    public PackedSprite guardZoneSprite;
    public PulsateSprite guardZonePulsateSprite;
    public UIButton releaseButton;
    private PlayerColor _playerColor;

    [NotEditable("Property", typeof(bool))]
    public bool _isGuarded;

    private Vector3 _guardZoneOriginalScale;

    void Awake()
    {
        // Caches the transform for GuardPosition and the sprite's starting scale, which
        // SetSpriteAsEmpty restores after pulsing.
        _transform = transform;
        _guardZoneOriginalScale = guardZoneSprite.transform.localScale;
    }

    public void Initialize()
    {
        if (guardSettings == null)
        {
            MsgBox.DebugShow("You fool! Add GuardSettings");
        }

        ownedBy = guardSettings.ownedByPlayerSide;
        _playerColor = PlayerManager.Current.GetPlayerOnSide(ownedBy).PlayerColor;
        SetSpriteAsEmpty();
        releaseButton.actionToInvoke = OnReleaseButtonClicked;
        transform.SetSceneDepth(SceneDepth.OnGround);
    }

    private void SetSpriteAsEmpty()
    {
        guardZonePulsateSprite.StopScalSprite();
        guardZoneSprite.transform.localScale = _guardZoneOriginalScale;
        // Builds the animation name from state and colour, for example "Empty" plus Blue gives
        // "EmptyBlue".
        guardZoneSprite.PlayAnim("Empty" + _playerColor);
    }

    private void SetSpriteAsInUse(bool pulsateScale)
    {
        guardZoneSprite.PlayAnim("InUse" + _playerColor);

        if (pulsateScale)
        {
            guardZonePulsateSprite.StartScaleSprite();
        }
        else
        {
            guardZonePulsateSprite.StopScalSprite();
        }
    }

    /// <summary>
    /// Only a human owner can release, and only when the zone is guarded or at least reserved;
    /// StopGuarding then receives true.
    /// </summary>
    private void OnReleaseButtonClicked()
    {
        var player = PlayerManager.Current.GetPlayerOnSide(ownedBy);

        if (player != null)
        {
            if (player.playerController == PlayerController.Human)
            {
                if (_isGuarded)
                {
                    ReleaseGuard(true);
                }
                else
                {
                    if (reservedBy != null)
                    {
                        ReleaseGuard(true);
                    }
                }
            }
        }
    }

    public Vector3 GuardPosition
    {
        get { return _transform.position; }
    }

    public void SetToGuarded()
    {
        _isGuarded = true;
        SetSpriteAsInUse(false);
        if (reservedBy != null)
        {
            GameAchievementsManager.Current.UnitGuardingChanged(reservedBy, true);
        }
    }

    public bool IsGuarded
    {
        get { return _isGuarded; }
    }

    /// <summary>
    /// Achievements hear of the end only if the zone was actually guarded, and the unit is stopped
    /// before the reservation is cleared.
    /// </summary>
    public void ReleaseGuard(bool cantGuardAgain)
    {
        if (IsGuarded && reservedBy != null)
        {
            GameAchievementsManager.Current.UnitGuardingChanged(reservedBy, false);
        }

        if (reservedBy != null)
        {
            reservedBy.StopGuarding(cantGuardAgain);
        }

        // With no reserving unit this still matches null against null and resets the zone to
        // empty.
        UnreserveForGuard(reservedBy);
    }

    public bool IsReserved
    {
        get
        {
            if (reservedBy == null)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// The first reservation wins; later calls are ignored while the zone is taken.
    /// </summary>
    public void ReserveForGuard(LivingUnit unit)
    {
        if (reservedBy == null)
        {
            SetSpriteAsInUse(true);
            reservedBy = unit;
        }
    }

    /// <summary>
    /// Only the reserving unit can clear the zone; any other unit only triggers a debug message.
    /// </summary>
    public void UnreserveForGuard(LivingUnit unit)
    {
        if (reservedBy == unit)
        {
            reservedBy = null;
            _isGuarded = false;
            SetSpriteAsEmpty();
        }
        else
        {
            MsgBox.DebugShow("Tried to unregister a guard from a guard zone not guarded by this unit: " + unit);
        }
    }
}
