using UnityEngine;

public class PointArrow : MonoBehaviour
{
	/// <summary>
	/// The sprite which is moving, must be assigned
	/// </summary>
	public PackedSprite arrowSprite;
	/// <summary>
	/// The easing type.
	/// </summary>
	private EZAnimation.EASING_TYPE animationEasing;
	private bool _pointing = false;
	
	private void Awake()
	{
		this.SetSprite();
	}
	
	private void Start()
	{
	}
	
	/// <summary>
	/// Sets the sprite.
	/// </summary>
	public void SetSprite()
	{
		if(arrowSprite == null)
		{
			// Reported only, so later calls still reach a null sprite.
			MsgBox.DebugShow("The point arrow (" + this.gameObject.name + ") object has the wrong setup! No sprite assigned, remember this sprite must be located inside a child game object or positioning errors might occur!");
		}
		else if(arrowSprite.gameObject == this.gameObject)
		{
			MsgBox.DebugShow("The point arrow object has the wrong setup! The sprite must be located in a child game object to the current game object (" + this.gameObject.name + ") and be set, or positioning errors might occur!");
		}
	}
	
	private void OnEnable()
	{
		this.StartPointing(0f);
	}
	
	private void OnDisable()
	{
		this.StopPointing(0f);
	}
	
	/// <summary>
	/// Hides or shows the arrow sprite.
	/// </summary>
	/// <param name='hide'>
	/// If set to <c>true</c> hide.
	/// </param>
	public void Hide(bool hide)
	{
		if(arrowSprite != null) arrowSprite.Hide(hide);
		else
		{
			this.SetSprite();
			arrowSprite.Hide(hide);
		}
	}
	
	/// <summary>
	/// Starts the pointing.
	/// </summary>
	/// <param name='delay'>
	/// The delay
	/// </param>
	public void StartPointing(float delay)
	{
		// The flag keeps repeated enable calls from stacking a second animation on the same
		// sprite.
		if(!_pointing)
		{
			// Activating here lets StartPointing show the arrow again when called on an inactive
			// object.
			this.gameObject.active = true;
			arrowSprite.Hide(false);
			
			// Animates the local position from zero to 0.1 units right, so the sprite must sit in
			// a child object or it jumps to the parent's origin. The negative duration is passed
			// on as given to AnimatePosition.
			AnimatePosition.Do(arrowSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.zero, Vector3.zero + (Vector3.right * 0.1f), EZAnimation.GetInterpolator(this.animationEasing), -0.25f, delay, null, null);
			_pointing = true;
		}
	}
	
	/// <summary>
	/// Stops the pointing.
	/// </summary>
	/// <param name='delay'>
	/// The delay
	/// </param>
	public void StopPointing(float delay)
	{
		if(_pointing)
		{
			_pointing = false;
			arrowSprite.Hide(true);
			EZAnimator.StopAnimations(arrowSprite.gameObject);
		}
	}
}
