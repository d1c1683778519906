/*
 * Shared enums for devices, game modes, chests, combat text, HUD buttons, easing, and game-service
 * and purchase results. Most members take implicit values counting from zero. Where a value is set
 * explicitly, casting to int gives that number rather than the member's position.
 */
using UnityEngine;

public enum ResourceSize
{
	Small,
	Medium,
	Large
}

public enum DeviceFamily
{
	iPhone,
	iPad,
	Widescreen,
	SmallWidescreenMonitor,
	WidescreenMonitor
}

public enum ChallengeMode
{
	None,
	TimeChallenge,
	UnitChallenge
}

public enum ChestType
{
	Gold,
	Enraged,
	Stealth,
	Clone,
	Boom
}

public enum CombatTextType
{
	Damage,
	Crit,
	Heroic,
	HarvestReturn
}

public enum CustomAttackMode
{
	NormalAndCustomAttack,
	CustomAttackOnly,
	Disabled = 99
}

public enum DifficultyMode
{
	Casual,
	Normal,
	Heroic,
	None = 99
}

public enum EasingType
{
	Step,
	Linear,
	Sine,
	Quadratic,
	Cubic,
	Quartic,
	Quintic
}

public enum HudActionButtonState
{
	Ready,
	/// <summary>
	/// OutOfOrder is 2, so MaxedOut, Disabled and NotSet become 3, 4 and 5, and no member is 1.
	/// </summary>
	OutOfOrder = 2,
	MaxedOut,
	Disabled,
	NotSet
}

public enum HudBottomButtonStates
{
	Normal,
	Abort,
	Disabled
}

public enum GameServiceType
{
	Unknown,
	GameCenter,
	GooglePlayGameServices
}

public enum GenericGameServiceStatusType
{
	Success,
	Failed,
	AlreadyInProgress,
	InvalidId,
	/// <summary>
	/// AuthenticationDisabled is 5 and AlreadyInitialized 6, matching InitializeStatusType; no
	/// member here is 4.
	/// </summary>
	AuthenticationDisabled = 5,
	AlreadyInitialized,
	Unknown = 99
}

public enum GameServicesSyncState
{
	Synced,
	OutOfSync,
	Pending
}

public enum GetAchievementGameServiceInfoStatusType
{
	Success,
	Failed,
	InvalidId,
	AlreadyInProgress,
	Unknown = 99
}

public enum GetLeaderboardGameServiceInfoStatusType
{
	Success,
	Failed,
	InvalidId,
	AlreadyInProgress,
	Unknown = 99
}

public enum HasPurchasedStatusType
{
	Purchased,
	NotPurchased,
	VerificationFailed,
	QueryInventoryFailed,
	Unknown = 99
}

public enum PurchaseStatusType
{
	Success,
	Failed,
	Cancelled,
	InternetUnreachable,
	VerificationFailed,
	AlreadyInProgress,
	NotInitialized,
	Unknown = 99
}

public enum QueryInventoryStatusType
{
	Success,
	Failed,
	/// <summary>
	/// AlreadyInProgress is 5, the same number it has in PurchaseStatusType.
	/// </summary>
	AlreadyInProgress = 5,
	Unknown = 99
}

public enum RestoreStatusType
{
	Success,
	Failed,
	/// <summary>
	/// Explicit values give shared names their PurchaseStatusType numbers: InternetUnreachable 3,
	/// AlreadyInProgress 5, NotInitialized 6.
	/// </summary>
	InternetUnreachable = 3,
	AlreadyInProgress = 5,
	NotInitialized,
	Unknown = 99
}
