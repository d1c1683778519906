public enum BTDesignNodeType
{
	CustomAction,                                   // <-- allow custom actions that can be inherited from for unique AI
	Selector,
	Sequence,
	/// <summary>
	/// Decorator is 4, so 3 is unused and Parallell is 5.
	/// </summary>
	Decorator = 4,
	Parallell
}
