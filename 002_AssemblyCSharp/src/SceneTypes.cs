/// <summary>
/// Kinds of scene; All is 0 and Inherit sits apart at 99.
/// </summary>
public enum SceneTypes
{
	All,
	Menu,
	Level,
	GameOver,
	Intro,
	DontAutoLoad,
	Inherit = 99
}
