// Stand-in for EZ GUI's controls (POINTER_INFO, EZInputDelegate, AutoSpriteControlBase, UIButton, UIActionBtn, UITextField): input goes to the delegates, a tap to the button's action and method.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, RELEASE_OFF }

	public INPUT_EVENT evt;
	public Vector3 devicePos;
	public Vector3 origPos;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class AutoSpriteControlBase : AutoSpriteBase
{
	[SerializeField] protected bool m_controlIsEnabled = true;
	protected EZInputDelegate inputDelegate;

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public void SetInputDelegate(EZInputDelegate del) { inputDelegate = del; }

	public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }

	public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

	public void OnInput(POINTER_INFO ptr) { OnInput(ref ptr); }

	// A disabled or hidden control ignores input.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (controlIsEnabled && !IsHidden() && inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, ACTIVE, DISABLED }

	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	// The project's own addition: called on a tap, before methodToInvoke.
	[System.NonSerialized] public System.Action actionToInvoke;
	[SerializeField] CONTROL_STATE m_ctrlState;

	public CONTROL_STATE controlState { get { return m_ctrlState; } }

	public override bool controlIsEnabled
	{
		get { return m_ctrlState != CONTROL_STATE.DISABLED; }
		set { m_ctrlState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; }
	}

	public void SetControlState(CONTROL_STATE s) { m_ctrlState = s; }

	// Input delegates first; on a tap then actionToInvoke, then methodToInvoke by name (Invoke, so
	// private methods too; it runs on the engine's next Invoke pass, as in Unity).
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled || IsHidden())
		{
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			m_ctrlState = CONTROL_STATE.ACTIVE;
		}
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			m_ctrlState = CONTROL_STATE.NORMAL;
		}
		if (inputDelegate != null)
		{
			inputDelegate(ref ptr);
		}
		if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP)
		{
			return;
		}
		if (actionToInvoke != null)
		{
			actionToInvoke();
		}
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
		}
	}
}

public class UIActionBtn : UIButton
{
}

public class UITextField : AutoSpriteControlBase
{
}
