/*
 * Shows each side's selected units as info cards that swoop along a curve, hold, then swoop away,
 * and calls a completion callback at the end. ShowLoadouts stores the sides and callback and
 * starts ShowCardsCR. That coroutine shows the left side, then the right, through ShowSideCardsCR,
 * and finally calls StopAndHideAndCleanup. For each side, cards are built, InitializePoints
 * samples the curve, and each card gets its own in and out path. A click shortens the running
 * animation and ends the hold through fields shared with the coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitLoadoutPresenter : MonoBehaviour
{
	public bool useSemiBlackBg;
	public GameObject unitInfoCardPrefab;

	public Transform cardMoveInPosition;
	public Transform cardMoveOutPosition;
	/// <summary>
	/// Middle control point shared by both directions. The in and out positions swap for the right
	/// side.
	/// </summary>
	public Transform cardMoveControlPosition;
	public Transform cardLookAtPosition;
	public EasingType easingType = EasingType.Quartic;

	public float cardScale;
	/// <summary>
	/// Seconds the cards hold still before leaving; a click sets the remaining hold to zero.
	/// </summary>
	public float cardsShowTime;

	public float animateInTime = 1f;

	public PackedSprite sigilSprite;

	public ScreenAnchor tapToContinueAnchor;
	public Transform tapToContinueParent;
	public GameObject tapToContinuePrefab;

	/// <summary>
	/// Seconds into the hold before the tap-to-continue prompt starts. It is only reached if
	/// cardsShowTime is longer.
	/// </summary>
	public float timeBeforeShowingTapToContinue = 5;

	private TapToContinue _tapToContinue;

	private System.Action _doneCallback;
	private bool _showLeft, _showRight;

	/// <summary>
	/// Left and right side cards; StopAndHideAndCleanup destroys and clears both lists.
	/// </summary>
	private List<Transform> _reaverCards = new List<Transform>();
	private List<Transform> _unionCards = new List<Transform>();

	private Vector3[] _pts;
	/// <summary>
	/// Points sampled along the curve, including start and end. Indices into this array set where
	/// each card stops.
	/// </summary>
	private Vector3[] _internalSubPoints;

	private AnimateItIn _sigilSprite;

	bool _showingLoadout = false;
	/// <summary>
	/// These two are copied from cardsShowTime and animateInTime at the start of each phase and
	/// shortened by SkipPlayerLoadout mid-phase.
	/// </summary>
	float _ongoingCardShowWaitTime = 0f;
	float _ongoingAnimationTime = 0f;

	void Awake()
	{
		_sigilSprite = sigilSprite.GetComponent<AnimateItIn>();
	}

	void Update()
	{
		if (_showingLoadout && Input.GetMouseButtonDown(0))
		{
			SkipPlayerLoadout();
		}
	}

	private void SkipPlayerLoadout()
	{
		_ongoingCardShowWaitTime = 0f;
		// Dividing t's step by a quarter of the time makes the rest of the sweep four times
		// faster; for example, an animateInTime of 1 becomes 0.25 s. A zero wait ends the hold at
		// its next poll.
		_ongoingAnimationTime = animateInTime * 0.25f;
	}

	public void ShowLoadouts(bool showLeft, bool showRight, System.Action doneCallback)
	{
		// In non-release builds of the all-AI mode, nothing is shown and the callback runs at
		// once.
		if (!MelneVelManager.Current.releaseBuild && AppManager.Current.activeGameSessionMode == GameSessionMode.AllAI1337Mode)
		{
			if (doneCallback != null)
			{
				doneCallback();
			}
			return;
		}

		if (useSemiBlackBg)
		{
			// Darkens the background partway. The matching fade-out in StopAndHideAndCleanup
			// triggers the callback.
			FadeToBlack.Current.FadeIn(0.5f, null, 0.5f);
		}

		this._showLeft = showLeft;
		this._showRight = showRight;

		this._doneCallback = doneCallback;

		_sigilSprite.Initialize();

		StartCoroutine(ShowCardsCR());
	}

	private void StopTapToContinue()
	{
		if (_tapToContinue != null)
		{
			_tapToContinue.StopTapToContinue();
		}
	}

	private void StopAndCleanupTapToContinue()
	{
		if (_tapToContinue != null)
		{
			StopTapToContinue();
			InstantiateUtility.Destroy(_tapToContinue.gameObject);
			_tapToContinue = null;
		}
	}

	private void CreateToContinue()
	{
		if (_tapToContinue == null)
		{
			_tapToContinue = InstantiateUtility.Instantiate<TapToContinue>(tapToContinuePrefab, false);
			_tapToContinue.transform.parent = tapToContinueParent.transform;
			_tapToContinue.transform.localPosition = Vector3.zero;
		}
	}

	private void StartTapToContinue()
	{
		if (_tapToContinue != null)
		{
			_tapToContinue.StartTapToContinue();
		}
	}

	private IEnumerator ShowCardsCR()
	{
		_showingLoadout = true;

		
		tapToContinueAnchor.AnchorTransform();
		CreateToContinue();

		if (_showLeft)
		{
			// Each yield waits for a side's whole in, hold and out sequence, so the sides run one
			// after the other.
			yield return StartCoroutine(ShowSideCardsCR(PlayerSide.Left, AppManager.Current.GetPlayerColorForSide(PlayerSide.Left), 
				AppManager.Current.LeftPlayerSelectedUnits, _reaverCards));
		}

		if (_showRight)
		{
			yield return StartCoroutine(ShowSideCardsCR(PlayerSide.Right, AppManager.Current.GetPlayerColorForSide(PlayerSide.Right),
				AppManager.Current.RightPlayerSelectedUnits, _unionCards));
		}

		StopAndHideAndCleanup();
	}

	private IEnumerator ShowSideCardsCR(PlayerSide playerSide, PlayerColor playerColor, List<SelectedUnit> playerUnits, List<Transform> cards)
	{
		_ongoingCardShowWaitTime = cardsShowTime;

		if (playerSide == PlayerSide.Left)
		{
			// The left side builds cards from the last selected unit to the first; the right side
			// uses selection order.
			for (int i = playerUnits.Count - 1; i >= 0; i--)
			{
				SetupAndAddCardForUnitType(playerUnits[i], playerColor, cards);
			}
		}
		else if (playerSide == PlayerSide.Right)
		{
			for (int i = 0; i < playerUnits.Count; i++)
			{
				SetupAndAddCardForUnitType(playerUnits[i], playerColor, cards);
			}
		}

		float totalTime = 0, t = 0;
		InitializePoints(playerUnits.Count, playerSide);
		Spline.Path[] _inPaths = new Spline.Path[playerUnits.Count];
		Spline.Path[] _outPaths = new Spline.Path[playerUnits.Count];
		int[] endIndexes = new int[playerUnits.Count];

		// With n units there are n + 4 points, and card i ends at index n + 1 - i with its control
		// at half that index. For example, n = 3 gives 7 points and end indexes 4, 3 and 2, so
		// earlier cards travel further.
		for (int i = 0; i < playerUnits.Count; i++)
		{
			var firstIndex = 0;
			var lastIndex = _internalSubPoints.Length - 3 - i;
			var controlIndex = lastIndex/2;
			_inPaths[i] = new Vector3[] { _internalSubPoints[firstIndex],
				_internalSubPoints[controlIndex],
				_internalSubPoints[lastIndex] };
			endIndexes[i] = lastIndex;
		}

		// Each out path runs from the card's resting index to the last point, with the control
		// halfway; for example, 4 to 6 via 5, or 2 to 6 via 4.
		for (int i = 0; i < playerUnits.Count; i++)
		{
			var firstIndex = endIndexes[i];
			var lastIndex = _internalSubPoints.Length - 1;
			var controlIndex = firstIndex + (lastIndex-firstIndex)/2;

			_outPaths[i] = new Vector3[] { _internalSubPoints[firstIndex],
				_internalSubPoints[controlIndex],
				_internalSubPoints[lastIndex] };
		}

		sigilSprite.PlayAnim(playerColor.ToString());
		_sigilSprite.BringIn();
		_ongoingAnimationTime = animateInTime;

		// The swish-in sound waits for half the nominal animation time.
		InvokeUtility.RunActionDelayed(() =>
		{
			SoundManager.Current.Play(GameSounds.UnitCardSwishIn);
		}, 0.5f*animateInTime, this);

		// Cards are stacked 0.6 apart. On the left they rise by index; on the right they fall from
		// cards.Count × 0.6, so three cards sit at 1.8, 1.2 and 0.6.
		float yIndexShiftModifier = 0.6f;
		while (t <= 1)
		{
			for (int i = 0; i < cards.Count; i++)
			{
				var card = cards[i];

				var newCardPosition = Spline.InterpConstantSpeed(_inPaths[i], t, easingType);

				if (playerSide == PlayerSide.Left)
				{
					newCardPosition.y += yIndexShiftModifier*i;
				}
				else
				{
					newCardPosition.y += cards.Count*yIndexShiftModifier - yIndexShiftModifier*i;
				}

				card.position = newCardPosition;
				// Aiming at a target at the card's own height turns it only horizontally.
				card.LookAt(new Vector3(cardLookAtPosition.position.x, newCardPosition.y, cardLookAtPosition.position.z));
			}

			totalTime += Time.deltaTime;
			// Progress is elapsed time over the current animation length, so a skip speeds up the
			// remainder instead of jumping ahead.
			t += Time.deltaTime/_ongoingAnimationTime;

			yield return new WaitForEndOfFrame();
		}

		float startTimeOfWait = Time.time;
		// Polled once per second, so the hold can overrun cardsShowTime by up to a second.
		while (Time.time - startTimeOfWait < _ongoingCardShowWaitTime)
		{
			if (!_tapToContinue.IsShowing && Time.time - startTimeOfWait > timeBeforeShowingTapToContinue)
			{
				StartTapToContinue();
			}

			yield return new WaitForSeconds(1);
		}

		// The prompt is stopped, not destroyed, so the next side can reuse it.
		StopTapToContinue();


		totalTime = 0;
		t = 0;

		_sigilSprite.BringOut();
		_ongoingAnimationTime = animateInTime;
		SoundManager.Current.Play(GameSounds.UnitCardSwishOut);

		while (t <= 1)
		{
			for (int i = 0; i < cards.Count; i++)
			{
				var card = cards[i];
				
				var newCardPosition = Spline.InterpConstantSpeed(_outPaths[i], t, easingType);

				if (playerSide == PlayerSide.Left)
				{
					newCardPosition.y += yIndexShiftModifier * i;
				}
				else
				{
					newCardPosition.y += cards.Count * yIndexShiftModifier - yIndexShiftModifier * i;
				}

				card.position = newCardPosition;
				card.LookAt(new Vector3(cardLookAtPosition.position.x, newCardPosition.y, cardLookAtPosition.position.z));
			}

			totalTime += Time.deltaTime;
			t += Time.deltaTime/_ongoingAnimationTime;

			yield return new WaitForEndOfFrame();
		}
	}

	private void SetupAndAddCardForUnitType(SelectedUnit selectedUnit, PlayerColor playerColor, List<Transform> cards)
	{
		var uss = CRGameSettingsManager.Current.GetActiveGameSettings().GetUnitSettingsForUnit(selectedUnit.unitType);

		var unitInfoCard = InstantiateUtility.Instantiate<UnitInfoCard>(unitInfoCardPrefab, true);

		if (AppManager.Current.activeGameSessionMode == GameSessionMode.MultiPlayer)
		{
			unitInfoCard.Initialize(uss, 0, playerColor, true);
		}
		else if (selectedUnit.unitUpgradeSettings == null)
		{
			unitInfoCard.Initialize(uss, 0, playerColor, false);
		}
		else
		{
			unitInfoCard.Initialize(uss, selectedUnit.unitUpgradeSettings.upgradeLevel, playerColor, false);
		}

		unitInfoCard.transform.localScale = new Vector3(cardScale, cardScale, cardScale);

		// Each card sits inside a parent named after its unit type. Paths and LookAt move and aim
		// the parent, while the card keeps its 180° turn about y inside it.
		var parentCard = new GameObject();
		parentCard.name = "Card_" + selectedUnit.unitType;
		unitInfoCard.transform.parent = parentCard.transform;
		unitInfoCard.transform.localPosition = Vector3.zero;
		unitInfoCard.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

		parentCard.transform.position = cardMoveInPosition.position;

		cards.Add(parentCard.transform);
	}

	private void InitializePoints(int numberOfUnits, PlayerSide playerSide)
	{
		_pts = new Vector3[3];

		var startPoint = cardMoveInPosition.position;
		var controlPoint = cardMoveControlPosition.position;
		var endPoint = cardMoveOutPosition.position;

		// The right side runs the same curve in reverse, from the out position to the in position.
		if (playerSide == PlayerSide.Right)
		{
			startPoint = cardMoveOutPosition.position;
			endPoint = cardMoveInPosition.position;
		}

		_pts[0] = startPoint;
		_pts[1] = controlPoint;
		_pts[2] = endPoint;

		var moveInList = new List<Vector3>();
		moveInList.Add(startPoint);

		// Samples numberOfUnits + 2 interior points at equal steps of t; for example, 3 units
		// sample t = 1/6 to 5/6.
		var numberOfSubPoints = numberOfUnits + 2;
		float t = 0f;
		float add = 1f/(numberOfSubPoints + 1);
		for (int i = 1; i <= numberOfSubPoints; i++)
		{
			t = i*add;

			var newPosition = Spline.InterpConstantSpeed(_pts, t, EasingType.Linear, false, false);

			moveInList.Add(newPosition);
		}

		moveInList.Add(endPoint);

		_internalSubPoints = moveInList.ToArray();
	}

	public void StopAndHideAndCleanup()
	{
		StopAndCleanupTapToContinue();
		// Called at the end of ShowCardsCR but public, so it can also end a show early. It
		// destroys the prompt and both sides' cards before the callback runs.
		_showingLoadout = false;

		foreach (var card in _reaverCards)
		{
			InstantiateUtility.Destroy(card.gameObject);
		}

		_reaverCards.Clear();

		foreach (var card in _unionCards)
		{
			InstantiateUtility.Destroy(card.gameObject);
		}

		_unionCards.Clear();

		if (useSemiBlackBg)
		{
			FadeToBlack.Current.FadeOut(0.5f, CallDoneCallback);
		}
		else
		{
			CallDoneCallback();
		}

		// Ends any card animation still running. The sigil is then brought out with both arguments
		// zero.
		StopAllCoroutines();
		_sigilSprite.BringOut(0, 0);
	}

	private void CallDoneCallback()
	{
		// Cleared after running, so the callback fires at most once per ShowLoadouts.
		if(_doneCallback != null)
		{
			_doneCallback();
			_doneCallback = null;
		}
	}

	void OnDrawGizmos()
	{
		// Draws the curve through _pts only when all three positions are assigned.
		if ((cardMoveInPosition != null) && (cardMoveControlPosition != null) && (cardMoveOutPosition != null))
		{
			Spline.GizmoDraw(_pts, 0.5f, EasingType.Linear, false, false);
		}
	}
}
