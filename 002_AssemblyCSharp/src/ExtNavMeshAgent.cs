/*
 * Drives a Unity NavMeshAgent toward a target using a two-state mover, a stuck detector and
 * switchable local avoidance. Awake disables the agent, and Initialize must run before MoveTo or
 * StopMoving, which otherwise log an error and return. While the agent moves, StuckTestCR samples
 * its position every two seconds. If it has barely changed, UnstuckCR hides the agent, disabling
 * it and its avoidance, for one to two seconds and then reissues the same destination. Unhiding
 * eases the avoidance radius back in over one second.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Extended navigation mesh.
/// </summary>
public class ExtNavMeshAgent : MonoBehaviour
{
	public enum MoveState
	{
		Stopped,
		MovingToPosition,
	}
	/// <summary>
	/// Acceptable tolerance for a position to be accounted as "on the path"
	/// </summary>
	private const float ON_PATH_THRESHOLD = 0.01f;

	/// <summary>
	/// A threshold to determine when we are close enough. We cant just ask if the remaining distance == 0 because we might overshoot
	/// </summary>
	private const float ARE_WE_THERE_YET_THRESHOLD = 0.01f;

	private const float STUCK_THRESHOLD = 0.005f;

	private float _originalAvoidanceRadius;
	private NavMeshAgent _navMeshAgent;
	private bool _initialized;
	private Transform _transform;

	public Vector3 _targetPosition;

	private Vector3 _currentTemporaryPosition;

	[NotEditableAttribute("Debug only", typeof(MoveState))]
	public MoveState _moveState;
	private Vector3[] _currentPath;

	private bool _unstucking;
	private bool _probingForObstacles;
	private bool hidden;

	/// <summary>
	/// When set to TRUE we will disable the local avoidance when walking to point and don't move anymore.
	/// </summary>
	public bool turnOffLocalAvoidanceWhenStandingStill = true;

	private int _movingTowardsPathIndex = -1;

	private Vector3 _lastStuckCheckPosition = VectorUtility.undefined;

	private bool _avoidanceEnabled = true;

	public NavMeshAgent NavMeshAgent
	{
		get {
			return _navMeshAgent;
		}
	}

	public void Initialize()
	{
		_navMeshAgent.enabled = true;
		// With the starting field values the first call does nothing, because hidden is false. The
		// second call restores avoidance without easing only if DisableAvoidance was called
		// earlier.
		EnableVisibility(false);
		EnableAvoidance(false);
		_initialized = true;
	}

	/// <summary>
	/// Adds the walkable NavMesh layer.
	/// </summary>
	/// <param name="navMeshLayerIndex">Nav mesh layer index which we want to be walkable</param>
	public void AddWalkableNavMeshLayer(int navMeshLayerIndex)
	{
		// Layer index 3 sets bit value 8 in the mask; the path is then rebuilt only if the agent
		// currently has one.
		_navMeshAgent.walkableMask |= 1 << navMeshLayerIndex;
		EXPERIMENTAL_RecalculatePath();
	}

	/// <summary>
	/// Removes the walkable NavMesh layer.
	/// </summary>
	/// <param name="navMeshLayerIndex">Nav mesh layer index which we don't want to be walkable anymore</param>
	public void RemoveWalkableNavMeshLayer(int navMeshLayerIndex)
	{
		_navMeshAgent.walkableMask &= ~(1 << navMeshLayerIndex);
		EXPERIMENTAL_RecalculatePath();
	}

	public bool IsNavMeshLayerWalkable(int navMeshLayerIndex)
	{
		return ((_navMeshAgent.walkableMask & (1 << navMeshLayerIndex)) != 0);
	}

	public float _DEPRECATED_RemainingDistance
	{
		get {
			return _navMeshAgent.remainingDistance;
		}
	}

	public float GetRemainingDistance()
	{
		return GetDepthFlattenedDistanceVector().magnitude;
	}

	public float GetRemainingSqrDistance()
	{
		return GetDepthFlattenedDistanceVector().sqrMagnitude;
	}

	private Vector3 GetDepthFlattenedDistanceVector()
	{
		Vector3 distance = _targetPosition - _transform.position;
		// Height is zeroed so only horizontal distance counts: a target at (3, 5, 4) seen from the
		// origin gives 5, not about 7.07.
		distance.y = 0f;
		return distance;
	}

	#region Setup
	private void Awake()
	{
		_navMeshAgent = gameObject.GetComponent<NavMeshAgent>();

		if(_navMeshAgent == null) {
			MsgBox.Show("Missing navmeshagent on: " + gameObject.name);
		}

		_navMeshAgent.enabled = false;
		_transform = transform;
		_originalAvoidanceRadius = _navMeshAgent.radius;
	}
	#endregion

	#region Control
	public MoveState MovingState {
		get {
			return _moveState;
		}
	}

	public void SetSpeed(float speed)
	{
		_navMeshAgent.speed = speed;
	}

	public void StopMoving()
	{
		if (!_initialized) {
			Debug.LogError("Extended Nav Mesh Agent not yet initialized!");
			return;
		}

		// Repeated calls while stopped do nothing. The target is reset to undefined and the stuck
		// test stops, but a running UnstuckCR is not stopped here.
		if (_moveState != MoveState.Stopped) {
			_moveState = MoveState.Stopped;
			_navMeshAgent.Stop();
			_targetPosition = VectorUtility.undefined;

			if (turnOffLocalAvoidanceWhenStandingStill) {
				DisableVisibility();
			}

			StopCoroutine("StuckTestCR");
		}
	}

	public void MoveTo(Vector3 position)
	{
		MoveTo(position, false);
	}

	private void ResumeMoveTo()
	{
		// forceMove is needed because the target and state are unchanged, so the check in MoveTo
		// would otherwise skip reissuing the path.
		MoveTo(_targetPosition, true);
	}

	private void StartCoroutineOnce(string methodName)
	{
		StopCoroutine(methodName);
		StartCoroutine(methodName);
	}

	private void MoveTo(Vector3 position, bool forceMove)
	{
		if (!_initialized) {
			Debug.LogError("Extended Nav Mesh Agent not yet initialized!");
			return;
		}

		if (_moveState == MoveState.Stopped)
		{
			EnableVisibility(true);
			_navMeshAgent.Resume();
		}

		// A new path is issued only when starting to move, when the target changes, or when
		// forced. Each time, the two-second stuck test restarts and any unstuck pause in progress
		// is cancelled.
		if (_moveState != MoveState.MovingToPosition || position != _targetPosition || forceMove) {
			_targetPosition = position;
			_moveState = MoveState.MovingToPosition;

			StartCoroutineOnce("StuckTestCR");

			if (_unstucking) {
				StopCoroutine("UnstuckCR");
				StopUnstucking(false);
			}

			{
				_navMeshAgent.ResetPath();

				_navMeshAgent.SetDestination(position);
			}
		}
	}

	private IEnumerator StuckTestCR() {
		while (true) {
			
			yield return new WaitForSeconds(2f);
			// The position is compared with the one stored two seconds earlier, which is undefined
			// on the first pass. Little movement starts an unstuck pause, and the loop runs until
			// it is stopped by name.
			if (VectorUtility.SqrMagnitude(_transform.position, _lastStuckCheckPosition) < STUCK_THRESHOLD) {
				StartCoroutine("UnstuckCR");
			}
			_lastStuckCheckPosition = _transform.position;

		}
	}

	private IEnumerator UnstuckCR() {
		// The agent is hidden for a random 1 to 2 seconds, then unhidden, and if it is still
		// moving the current target is reissued.
		_unstucking = true;
		DisableVisibility();

		yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
		StopUnstucking(true);
	}

	private void StopUnstucking(bool resumePreviousMovement) {
		EnableVisibility(true);
		_unstucking = false;

		if (resumePreviousMovement && _moveState == MoveState.MovingToPosition) {
			ResumeMoveTo();
		}
	}

	//Call when grid changes
	public void EXPERIMENTAL_RecalculatePath()
	{
		if (_navMeshAgent.hasPath)
		{
			_navMeshAgent.ResetPath();
			_navMeshAgent.SetDestination(_targetPosition);
		}
	}

	private void ResumeMovingToPosition()
	{
		MoveTo(_targetPosition);
	}

	/// <summary>
	/// Stops the avoiding.
	/// </summary>
	private void DisableAvoidanceInternal() {
		StopCoroutine("RestoreAvoidanceOverTimeCR");
		// The pending ease-in coroutine is cancelled first so it cannot grow the radius back after
		// it is zeroed here.
		_navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		_navMeshAgent.radius = 0f;
	}

	/// <summary>
	/// Disables the avoidance.
	/// </summary>
	public void DisableAvoidance()
	{
		// The flag records the requested setting separately from hidden. EnableAvoidance applies
		// avoidance to the agent only while it is not hidden, and EnableVisibility applies it
		// later.
		if (_avoidanceEnabled) {
			DisableAvoidanceInternal();
			_avoidanceEnabled = false;
		}
	}

	private void EnableAvoidanceInternal(bool easeAvoidanceRadius)
	{
		_navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.MedQualityObstacleAvoidance;

		if (easeAvoidanceRadius) {
			StartCoroutineOnce("RestoreAvoidanceOverTimeCR");

		} else {
			_navMeshAgent.radius = _originalAvoidanceRadius;
		}
	}

	/// <summary>
	/// Enables the avoidance.
	/// </summary>
	public void EnableAvoidance()
	{
		EnableAvoidance(true);
	}

	private void EnableAvoidance(bool easeAvoidance)
	{
		if (!_avoidanceEnabled) {
			if (!hidden) {
				EnableAvoidanceInternal(easeAvoidance);
			}

			_avoidanceEnabled = true;
		}
	}

	private void EnableVisibility(bool easeAvoidance)
	{
		if (hidden) {
			hidden = false;
			_navMeshAgent.enabled = true;
			_navMeshAgent.Resume();

			if (_avoidanceEnabled) {
				EnableAvoidanceInternal(easeAvoidance);
			}
		}
	}

	private IEnumerator RestoreAvoidanceOverTimeCR() {
		float startTime = Time.time;
		while (true) {
			// Mathf.Lerp clamps its factor to 0..1, so the radius grows linearly to
			// _originalAvoidanceRadius over one second (half of it at 0.5 s) and then holds; the
			// loop continues until stopped by name.
			_navMeshAgent.radius = Mathf.Lerp(0f, _originalAvoidanceRadius, Time.time - startTime);
			yield return null;
		}
	}

	private void DisableVisibility()
	{
		if (!hidden) {
			hidden = true;
			DisableAvoidanceInternal(); //without this, characters start bumping into eachother and exploding from "invisible enemies".
			if (_navMeshAgent.enabled) {
				_navMeshAgent.enabled = false;
			}
		}
	}

	private bool IsStringInArray(string checkFor, string[] stringArray)
	{
		foreach (string entry in stringArray) {
			if (checkFor == entry) {
				return true;
			}
		}

		return false;
	}
	#endregion
}
