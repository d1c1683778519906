// Stand-in for EZ GUI's EZAnimator: the object that steps every running EZAnimation once a frame.
using System.Collections.Generic;
using UnityEngine;

public class EZAnimator : MonoBehaviour
{
	static EZAnimator instance;
	readonly List<EZAnimation> anims = new List<EZAnimation>();

	// UI animations run on unscaled time, so they go on while the game is paused (timeScale 0).
	internal static float Now { get { return Time.realtimeSinceStartup; } }

	public static bool Exists() { return instance != null; }

	internal static void Add(EZAnimation anim)
	{
		if (instance == null)
		{
			instance = new GameObject("EZAnimator").AddComponent<EZAnimator>();
			DontDestroyOnLoad(instance.gameObject);
		}
		instance.anims.Add(anim);
	}

	/// Cancels the object's animations without calling their completion delegates.
	public static void StopAnimations(GameObject go)
	{
		if (instance != null)
		{
			instance.anims.ForEach(a => { if (a.target == go) a.Stop(); });
		}
	}

	public static void StopAnimationsIncludeChildren(GameObject go)
	{
		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
		{
			StopAnimations(t.gameObject);
		}
	}

	void Update()
	{
		float now = Now;
		foreach (EZAnimation anim in anims.ToArray())
		{
			if (!anim.Step(now))
			{
				anims.Remove(anim);
			}
		}
	}
}
