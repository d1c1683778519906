/*
 * Turns a button area into a tap and press target that reports world positions. Input is converted
 * through the camera named "main camera" into a point at y = 0 and sent through Tapped or Pressed,
 * and Released fires when the pointer lets go. Initialize wires input once and colors the zone per
 * player, TurnOn and TurnOff fade it and switch the button, and paused games get no events.
 */
using UnityEngine;

public class SpawnZone : MonoBehaviour
{
	public event System.Action<Vector3> Tapped;
	public event System.Action<Vector3> Pressed;
	public event System.Action Released;

	float _spawnZoneAlpha = 0.5f;
	float fadeInOutDuration = 0.15f;

	bool _initialized;

	UIButton _spawnZoneSprite;
	Transform _transform;
	Camera _inputCamera;

	/// <summary>
	/// Nullable so that the first TurnOn or TurnOff always runs, whatever the starting state.
	/// </summary>
	bool? _spawnZoneTurnedOn;
	bool _spawnZoneLocked;

	public UIActionBtn uiButton;
	public SpriteFader spriteFader;

	public void Initialize(PlayerColor playerColor)
	{
		if (!_initialized)
		{
			uiButton.SetInputDelegate(SpawnZoneInputDelegate);
			spriteFader.Initialize(false);

			// Set this spawn zone to a high SceneDepth so that it overlaps anything
			SceneDepths.SetSceneDepth(transform, SceneDepth.SpawnZone);

			// Get the button sprite that controls the input on this spawn zone
			_spawnZoneSprite = GetComponent<UIButton>();

			// Set the color of this spawn zone.
			
			Color spawnZoneColor = Color.green;
			if (playerColor == PlayerColor.Blue)
			{
				// Blue uses alpha 0.5 and other colors use 0.4; the alpha is applied on the next
				// fade in.
				_spawnZoneAlpha = 0.5f;
				spawnZoneColor = "27a8e0".HexToColor();
			}
			else
			{
				_spawnZoneAlpha = 0.4f;
				spawnZoneColor = "cf2128".HexToColor();
			}

			_spawnZoneSprite.SetColor(spawnZoneColor);

			_initialized = true;
		}
	}

	private void Awake()
	{
		// Cached here because GetPosition depends on it.
		_transform = transform;
	}
	
	public float GetWidth()
	{
		return uiButton.width;
	}
	
	public float GetHeight()
	{
		return uiButton.height;
	}
	
	public Vector3 GetPosition()
	{
		return _transform.position;
	}
	
	void SpawnZoneInputDelegate(ref POINTER_INFO ptr)
	{
		if (!GameManager.Current.GamePaused)
		{
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			{
				// The camera is searched on the first input and then cached. If several match, the
				// last one wins; if none does, an error is logged and the search repeats on the
				// next input.
				if (_inputCamera == null)
				{
					// Find the camera to convert from screen space into world space.
					Camera[] cameras = Camera.allCameras;
					foreach (Camera camera in cameras)
					{
						if (camera.name.ToLower() == "main camera")
						{
							_inputCamera = camera;
						}
					}
					
					if (_inputCamera == null)
					{
						Debug.LogError("Error! The spawn zone could not find a camera to measure touch/mouse input with!");
					}
				}
				
				if (_inputCamera != null)
				{
					// Convert the screen space touch point to world space.
					Vector3 worldSpawnPoint = _inputCamera.ScreenToWorldPoint(ptr.origPos);
					worldSpawnPoint.y = 0; // Vectrosity likes to measure from the camera's height
					
					if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
					{
						if (Tapped != null)
							Tapped(worldSpawnPoint);
					}
					else if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
					{
						if (Pressed != null)
							Pressed(worldSpawnPoint);
					}
				}
			}
			// Input released
			if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
			{
				// A tap fires Tapped and then Released, while a pause at release time means
				// Released never fires.
				if (Released != null)
					Released();
			}
		}
	}

	void OnDestroy()
	{
		// Clears the handler so the button stops calling into a destroyed zone.
		if (uiButton != null)
			uiButton.SetInputDelegate(null);
	}

	public void SetSpawnZoneLocked()
	{
		_spawnZoneLocked = true;
	}

	public void SetSpawnZoneUnlocked()
	{
		_spawnZoneLocked = false;
	}

    public void TurnOn()
    {
        // Skips when the zone is already on; the object is activated before the fade to
        // _spawnZoneAlpha over fadeInOutDuration.
        if (_spawnZoneTurnedOn == null || _spawnZoneTurnedOn == false)
        {
            _spawnZoneTurnedOn = true;

            uiButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            float fadeInTime = 0.3f;

            gameObject.SetActive(true);

			spriteFader.FadeIn(fadeInOutDuration, delegate(SpriteFaderStatus fadeStatus) {}, _spawnZoneAlpha);
        }
    }

	public void TurnOff(bool animate)
    {
        if (_spawnZoneTurnedOn == null || _spawnZoneTurnedOn == true)
        {
            _spawnZoneTurnedOn = false;

            // The button is disabled at once, even while the fade is still running.
            uiButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            if (animate)
            {
				spriteFader.FadeOut(fadeInOutDuration, delegate(SpriteFaderStatus fadeStatus)
                {
                    // Deactivates only on this status; any other fade status leaves the object
                    // active.
                    if (fadeStatus == SpriteFaderStatus.CompletedOrAlreadyFaded)
                    {
                        gameObject.SetActive(false);
                    }
                });
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
