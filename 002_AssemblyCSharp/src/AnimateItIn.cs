/*
 * Slides an object between an off-screen start position and its placed position. Initialize
 * records the current local position as the end point. It then measures the combined bounds of the
 * object's sprites and derives a start point just past the screen edge named by moveInFrom, using
 * x for horizontal and z for vertical. BringIn and BringOut animate between the two with
 * EZAnimation, keep IsAnimating true until the completion delegate runs, and play the configured
 * sounds. Initialize must run before either call, from Start when autoInitialize is set or
 * explicitly by the owner.
 */
using UnityEngine;

public class AnimateItIn : MonoBehaviour
{
	public AnimateFromDirection moveInFrom;
	public bool debugDrawBoundingBox;
	public EZAnimation.EASING_TYPE animationEasing = EZAnimation.EASING_TYPE.Quartic_EaseOut;
	public float animateInDuration = 0.4f;
	public float animateOutDuration = 0.2f;
	public GameSounds animateInSound = GameSounds.None;
	public GameSounds animateOutSound = GameSounds.None;

	private Vector3 _startPosition;
	private Vector3 _endPosition;
	/// <summary>
	/// Off-screen and resting local positions, computed once by Initialize; both stay at zero until
	/// it runs.
	/// </summary>
	private Vector3 _startLocalPosition;
	private Vector3 _endLocalPosition;
	/// <summary>
	/// When true, Initialize leaves the object at its resting position instead of moving it
	/// off-screen.
	/// </summary>
	public bool startMovedIn = false;
	public bool autoInitialize = true;
	private bool _isAnimating = false;
	private bool _initialized = false;

	public Vector3 StartLocalPosition { get { return _startLocalPosition; } }
	
	public bool IsAnimating { get { return _isAnimating; } }

	// Use this for initialization
	void Start ()
	{
		// With autoInitialize off, Start does nothing and the owner must call Initialize itself.
		if (!_initialized && autoInitialize) {
			Initialize ();
		}
	}

	public void Initialize ()
	{
		// Guarded so repeated calls keep the first computed positions; moving the object
		// afterwards does not update them.
		if (!_initialized) {
			float screenWorldWidth = IglooSceneManager.Current.GetScreenWorldWidth ();
			float screenWorldHeight = IglooSceneManager.Current.GetScreenWorldHeight ();
		
			var bounds = SpriteUtility.GetBoundsOfAllSpritesAndChildSprites (transform);

			_endLocalPosition = transform.localPosition;

			// The bounds are in world space; converting the center to local space lets it be
			// compared with half the screen size along the animated axis.
			Vector3 boundsCenterInLocalSpace = transform.InverseTransformPoint (bounds.center);
		
			// If moveInFrom matches none of these branches, _startLocalPosition stays at its
			// default zero vector.
			if (moveInFrom == AnimateFromDirection.Top) {
				float minLocalZ = boundsCenterInLocalSpace.z - bounds.extents.z;
				float spaceBetweenMinAndTop = screenWorldHeight * 0.5f;
	
				// Offset that puts the lower edge of the bounds at the top screen edge. Example:
				// screen height 10 gives 5; a local center z of 1 with extent 2 gives minLocalZ
				// -1, so the offset is 6 and an end z of 0 starts at z 6.
				float cameraSpaceFactor = spaceBetweenMinAndTop - minLocalZ;
				
				_startLocalPosition = new Vector3 (_endLocalPosition.x, _endLocalPosition.y, _endLocalPosition.z + cameraSpaceFactor);
			} else if (moveInFrom == AnimateFromDirection.Right) {
				float minLocalX = boundsCenterInLocalSpace.x - bounds.extents.x;
				float spaceBetweenMinAndRight = screenWorldWidth * 0.5f;
	
				// Same idea horizontally: the left edge of the bounds is pushed out to the right
				// screen edge.
				float cameraSpaceFactor = spaceBetweenMinAndRight - minLocalX;
								
				_startLocalPosition = new Vector3 (_endLocalPosition.x + cameraSpaceFactor, _endLocalPosition.y, _endLocalPosition.z);
			} else if (moveInFrom == AnimateFromDirection.Bottom) {
				float maxLocalZ = boundsCenterInLocalSpace.z + bounds.extents.z;
				float spaceBetweenMaxAndBottom = -screenWorldHeight * 0.5f;
	
				// Negative half-height minus the top edge gives a downward offset, e.g. height 10,
				// center z 1, extent 2: -5 - 3 = -8.
				float cameraSpaceFactor = spaceBetweenMaxAndBottom - maxLocalZ;
				
				_startLocalPosition = new Vector3 (_endLocalPosition.x, _endLocalPosition.y, _endLocalPosition.z + cameraSpaceFactor);
			} else if (moveInFrom == AnimateFromDirection.Left) {
				float maxLocalX = boundsCenterInLocalSpace.x + bounds.extents.x;
				float spaceBetweenMaxAnLeft = -screenWorldWidth * 0.5f;
	
				// Mirrors the Right case, pushing the right edge of the bounds out past the left
				// screen edge.
				float cameraSpaceFactor = spaceBetweenMaxAnLeft - maxLocalX;
				
				_startLocalPosition = new Vector3 (_endLocalPosition.x + cameraSpaceFactor, _endLocalPosition.y, _endLocalPosition.z);
			}
		
			if (startMovedIn) {
				transform.localPosition = _endLocalPosition;
			} else {
				transform.localPosition = _startLocalPosition;
			}

			_isAnimating = false;

			_initialized = true;
		}
	}

	/// <summary>
	/// Uses the inspector duration with no delay and returns it so callers can wait that long
	/// before the next step.
	/// </summary>
	public float BringIn ()
	{
        BringIn(animateInDuration, 0);

        return animateInDuration;
	}

    public void BringIn(float duration, float delay)
    {
        _isAnimating = true;

        // Stops any tween still running on this object so two animations do not fight over its
        // position.
        EZAnimator.StopAnimations(gameObject);

        if (duration > 0)
        {
            // Always starts from the off-screen position, so calling this partway through BringOut
            // makes the object jump back out before sliding in.
            AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, _startLocalPosition, _endLocalPosition, EZAnimation.GetInterpolator(animationEasing),
                duration, delay, null, delegate(EZAnimation anim)
                {
                    _isAnimating = false;
                });
        }
        else
        {
            // A zero or negative duration snaps into place at once and clears the flag without
            // animating.
            gameObject.transform.localPosition = _endLocalPosition;

            _isAnimating = false;
        }

        // Stopping first makes a repeated call restart the sound rather than layer a second copy.
        SoundManager.Current.Stop(animateInSound);

        if (animateInSound != GameSounds.None)
        {
            SoundManager.Current.Play(animateInSound);
        }
    }

	public float BringOut ()
	{
        BringOut(animateOutDuration, 0);

        return animateOutDuration;
	}

    public void BringOut(float duration, float delay)
    {
        _isAnimating = true;

        EZAnimator.StopAnimations(gameObject);

        if (duration > 0)
        {
            // Starts from the current position rather than the resting one, so interrupting a
            // BringIn reverses smoothly from wherever the object is.
            AnimatePosition.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, gameObject.transform.localPosition, _startLocalPosition, EZAnimation.GetInterpolator(animationEasing),
                duration, delay, null, delegate(EZAnimation anim)
                {
                    _isAnimating = false;
                });
        }
        else
        {
            gameObject.transform.localPosition = _startLocalPosition;

            _isAnimating = false;
        }

        SoundManager.Current.Stop(animateOutSound);

        if (animateOutSound != GameSounds.None)
        {
            SoundManager.Current.Play(animateOutSound);
        }
    }
}
