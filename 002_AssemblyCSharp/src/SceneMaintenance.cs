using UnityEngine;

public class SceneMaintenance : MonoBehaviour
{
	void FindAndDisableGameObject(string gameObjectName)
	{
		GameObject go = GameObject.Find(gameObjectName);
		if (go != null)
			go.SetActive(false);
	}

	/// <summary>
	/// Returns an empty string when all steps ran, otherwise a message naming what stopped it.
	/// </summary>
	public string OnSetup()
	{
		// Destroy all unused live units that were spawned in scene and not placed in spawner.
		Object[] levelSceneDynamicObjects = GameObject.FindObjectsOfType(typeof(LivingUnit));
		foreach (Object go in levelSceneDynamicObjects)
		{
			// Only parentless units are removed; units placed under a spawner stay.
			if ((go as LivingUnit).transform.parent == null)
			{
				DestroyImmediate((go as LivingUnit).gameObject);
			}
		}

		// Unused dynamic baked zones:
		FindAndDisableGameObject("BakeZonesHomebaseGates");
		FindAndDisableGameObject("BakeZonesLeft");
		FindAndDisableGameObject("BakeZonesRight");

		// Without the sign, the shadow pass below is skipped.
		if (GameObject.FindObjectOfType(typeof(DragonWarningSign)) == null)
		{
			return "DOES NOT have dragon sign";
		}

		// Turn off shadows on every mesh renderer.
		MeshRenderer[] renderers = ((MeshRenderer[])GameObject.FindObjectsOfType(typeof(MeshRenderer)));
		foreach (MeshRenderer renderer in renderers)
		{
			if (renderer.castShadows)
			{
				Debug.Log(renderer.gameObject.name + " was casting shadows, is no more");
			}
			renderer.castShadows = false;
			if (renderer.receiveShadows)
			{
				Debug.Log(renderer.gameObject.name + " was receiving shadows, is no more");
			}
			renderer.receiveShadows = false;
		}

		return string.Empty;
	}
}
