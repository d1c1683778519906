/// <summary>
/// Members have implicit values that follow declaration order: game layers 0 to 6, then menu layers
/// 7 to 11. Moving a line changes its number.
/// </summary>
public enum ZLayer
{
	// Game depths
	Game_Castle,		// Layer for the main castle
	Game_Background,	// Layer for background
	Game_VeryNear,		// Layer for things that must be above everything, few pixels in front of camera
	Game_MenuBar,		// Layer for menubars stats, which must be at close as VeryNear
	Game_PhysicsDrop,	// Layer for physics drops, which should go above everything, yet be behind combat text and crates
	Game_CombatText,	// Layer for combat text which should go above a lot
	Game_Crates,		// Layer for crates, which should go above everything

	// Menu depths
	Menu_Background,	// Layer for background textures for main menus etc
	Menu_ScrollLists,	// Layer for scroll lists in menus
	Menu_Buttons,		// Layer for menu buttons
	Menu_DimOverlay,	// Layer which is used to dim the sprite when opening a new dialog or similar
	Menu_Bars			// Layer which is used for bars and similar, e.g. in panels
}
