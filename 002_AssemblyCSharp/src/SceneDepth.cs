/// <summary>
/// Depth layers valued from Ground at -1 up to TutorialTapHereSigns at 10, with OffScreen at 999.
/// </summary>
public enum SceneDepth
{
	Ground = -1,
	LevelTileTopLayerDecoration = 0,
	LevelTileTopLayer = 1,
	LevelTileBottomLayerDecoration = 2,
	LevelTileBottomLayer = 3,
	SpawnZone = 4,
	Units = 5,
	UnitAndSpecialWeaponMenuBars = 6,
	AboveGround = 7,
	OnGround = 8,
	InSky = 9,
	TutorialTapHereSigns = 10,
	OffScreen = 999
}
