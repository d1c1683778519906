using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action later, as a coroutine on the given behaviour. Whatever stops that behaviour's
/// coroutines (StopAllCoroutines, deactivating or destroying it) also cancels the action.
/// </summary>
public static class InvokeUtility
{
	/// <summary>
	/// The delay is in scaled seconds, like WaitForSeconds.
	/// </summary>
	public static void RunActionDelayed(Action action, float delay, MonoBehaviour runner)
	{
		runner.StartCoroutine(RunActionDelayedCR(action, new WaitForSeconds(delay)));
	}

	/// <summary>
	/// Runs the action on the next frame.
	/// </summary>
	public static void RunActionDelayedOneFrame(Action action, MonoBehaviour runner)
	{
		runner.StartCoroutine(RunActionDelayedCR(action, null));
	}

	private static IEnumerator RunActionDelayedCR(Action action, YieldInstruction wait)
	{
		yield return wait;
		action();
	}
}
