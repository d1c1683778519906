using UnityEngine;

/// <summary>Scene parts that several test areas build alike.</summary>
public static class SceneParts
{
	/// <summary>An empty child object of that name, keeping its place in the world.</summary>
	public static Transform Node(Transform parent, string name)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}

	/// <summary>A child object of that name carrying the component, keeping its place in the world.</summary>
	public static T Add<T>(Transform parent, string name) where T : Component
	{
		return Node(parent, name).gameObject.AddComponent<T>();
	}

	/// <summary>A scene's IglooSceneManager with its main and HUD cameras, under the parent if one
	/// is given, the given materials preloaded; built inactive, so that it wakes with its fields set.</summary>
	public static IglooSceneManager SceneManager(Transform parent, params Material[] preloaded)
	{
		GameObject go = new GameObject("Scene Manager");
		go.SetActive(false);
		go.transform.parent = parent;
		IglooSceneManager igloo = go.AddComponent<IglooSceneManager>();
		igloo.mainCamera = Node(parent, "Main Camera").gameObject.AddComponent<Camera>();
		igloo.hudCamera = Node(parent, "HUD Camera").gameObject.AddComponent<Camera>();
		igloo.preloadedMaterials = preloaded;
		igloo.preloadedFontMaterials = new Material[0];
		go.SetActive(true);
		return igloo;
	}

	/// <summary>The debug menu, opened with its own swipe on the scene's main camera (looking down):
	/// a press, then a release a screen height further up.</summary>
	public static void OpenDebugMenu()
	{
		Camera camera = IglooSceneManager.Current.mainCamera;
		camera.gameObject.tag = "MainCamera";
		camera.transform.eulerAngles = new Vector3(90f, 0f, 0f);
		new GameObject("Debug Menu").AddComponent<DebugMenu>();
		EngineDriver.Frame();
		Input.mouseButtonsDown.Add(0);
		EngineDriver.Frame();
		Input.mouseButtonsDown.Clear();
		Input.mousePosition = new Vector3(0f, Screen.height, 0f);
		Input.mouseButtonsUp.Add(0);
		EngineDriver.Frame();
		Input.mouseButtonsUp.Clear();
	}

	/// <summary>A tutorial manager holding the one chapter prefab, initialised.</summary>
	public static TutorialManager TutorialManagerWith(TutorialChapter chapter)
	{
		chapter.materialsUsed = new Material[0];
		TutorialManager manager = new GameObject("Tutorial Manager").AddComponent<TutorialManager>();
		manager.chapterList = new[] { new TutorialChapterInfo { chapterType = chapter.chapterType, TutorialChapterPrefab = chapter.gameObject } };
		manager.Initialize();
		return manager;
	}
}
