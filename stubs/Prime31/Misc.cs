// Stand-in for the remaining Prime31 types the project names: GameCenterBinding, P31RemoteNotificationType and Prime31.MonoBehaviourGUI.
using UnityEngine;

public static class GameCenterBinding
{
	/// <summary>Game Center exists only on iOS, so nothing happens.</summary>
	public static void authenticateLocalPlayer() { }
}

[System.Flags]
public enum P31RemoteNotificationType { None = 0 }

namespace Prime31
{
	/// <summary>Base of Prime31's debug screens; the column layout helpers draw nothing.</summary>
	public class MonoBehaviourGUI : MonoBehaviour
	{
		protected void beginColumn() { }
		protected void endColumn(bool hasSecondColumn) { }
	}
}
