/*
 * Drives the manager, scene routing, per-scene atlas loading, the scene manager's cameras, debug
 * gizmos and the memory profiler by building each scene's objects in code and stepping
 * EngineDriver one frame at a time. Scene loads go through EngineDriver.SceneLoader, which tests
 * replace with a callback that records each scene name and creates what that scene would hold.
 * CreateManager plays the Init scene's part, and Atlas and Load give named materials whose
 * textures are loaded and tracked per material. Screen size and the static initialized flag are
 * overwritten by tests, so they are captured per instance and put back in Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The in-house framework: device settings, scene routing, atlas textures loaded per scene,
/// the scene manager, debug gizmos and the memory profiler.</summary>
public class FrameworkTests : EngineTest
{
	/// <summary>
	/// Field initializers run before each test body, and xUnit builds a fresh instance for every
	/// test, so these hold the values from just before that test changed them.
	/// </summary>
	readonly int screenWidth = Screen.width, screenHeight = Screen.height;
	readonly bool initialized = MelneVelManager.initialized;

	public FrameworkTests()
	{
		// Atlases TestAtlasA (256 px, 512 px @High), TestAtlasB (128 px), TestAtlasC (64 px).
		EngineDriver.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "TestData", "Resources");
	}

	public override void Dispose()
	{
		Screen.width = screenWidth;
		Screen.height = screenHeight;
		// The flag is static, so without this one test's manager would leave it set for the next
		// test.
		MelneVelManager.initialized = initialized;
		base.Dispose();
	}

	[Fact]
	public void SimulatedDeviceSetsTheScreenHeightAndTheAtlasSize()
	{
		MelneVelManager manager = CreateManager(true, DeviceType.iPadHighRes);
		Material atlas = Atlas("TestAtlasA");
		MelneVelManager.DynamicallyLoadTextureForMaterial(atlas, false, manager);

		Assert.Equal(VirtualScreenType.iPad, MelneVelManager.GetUsedVirtualScreenType());
		// 10 units for the iPhone's 640 pixels, scaled to the iPad's 768.
		Assert.Equal(12f, MelneVelManager.GetUsedScreenHeightInUnits(), 4);
		// 512 rather than 256: the high-res simulated device selects the atlas's @High variant.
		Assert.Equal(512, atlas.mainTexture.width);
	}

	[Fact]
	public void DetectedScreenPicksTheClosestDevice()
	{
		Screen.width = 2560;
		Screen.height = 1600;
		CreateManager(false);

		Assert.Equal(DeviceType.WidescreenMonitorHighRes, MelneVelManager.GetUsedDeviceType());
		// 10 x 710 / 640 = 11.09375 units.
		Assert.Equal(10f * 710f / 640f, MelneVelManager.GetUsedScreenHeightInUnits(), 4);
		Assert.Equal(SpriteResolution.High, MelneVelManager.GetUsedSpriteResolution());
	}

	[Fact]
	public void ReloadWithInitLoadsInitThenTheRecordedScene()
	{
		var loaded = new List<string>();
		// Each load is recorded; loading Init creates its manager, as the Init scene would.
		EngineDriver.SceneLoader = scene =>
		{
			loaded.Add(scene);
			if (scene == "Init")
				CreateManager(true);
		};

		MelneVelManager.ReloadSceneTogetherWithInitScene("Level3");
		EngineDriver.RunFrames(3);

		// The recorded scene wins over the manager's default scene, and the manager outlives the load.
		Assert.Equal(new[] { "Init", "Level3" }, loaded);
		Assert.True(MelneVelManager.IsLoaded);
		Assert.True(MelneVelManager.initialized);
	}

	[Fact]
	public void ACopyOfTheManagerInTheReloadedSceneNeitherReloadsItNorDropsTheLiveManager()
	{
		var loaded = new List<string>();
		EngineDriver.SceneLoader = scene =>
		{
			loaded.Add(scene);
			if (scene == "Init")
				CreateManager(true);
			else if (scene == "Level3")
				CreateManager(true).changeToDefaultSceneOnStart = false;
		};

		MelneVelManager.ReloadSceneTogetherWithInitScene("Level3");
		EngineDriver.RunFrames(6);
		Assert.Equal(new[] { "Init", "Level3" }, loaded);

		// Menu creates no manager, so IsLoaded can stay true only through the manager Init
		// created.
		Application.LoadLevel("Menu");
		EngineDriver.RunFrames(2);
		Assert.True(MelneVelManager.IsLoaded);
	}

	[Fact]
	public void AlwaysUnloadFreesEveryTrackedTextureButTheKeptOnes()
	{
		MelneVelManager manager = CreateManager(true);
		Material a = Atlas("TestAtlasA"), b = Atlas("TestAtlasB");
		Texture ta = Load(a, manager), tb = Load(b, manager);
		// The renderer's copy of material a refers to the same texture, so that texture is still
		// in use when the unload runs.
		DrawWithCopyOf(a);

		// b is kept; with AlwaysUnload every other tracked texture is freed even while still in
		// use.
		MelneVelManager.UnloadDynamicallyLoadedTextures(UnloadTexturesStrategy.AlwaysUnload, new[] { b }, manager);

		Assert.Null(a.mainTexture);
		Assert.False(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(a));
		Assert.False(InMemory(ta));
		Assert.Same(tb, b.mainTexture);
		Assert.True(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(b));
		Assert.True(InMemory(tb));
	}

	[Fact]
	public void OnlyWhenUnusedDropsTheReferencesAndFreesWhatNothingUses()
	{
		MelneVelManager manager = CreateManager(true);
		Material a = Atlas("TestAtlasA"), b = Atlas("TestAtlasB"), c = Atlas("TestAtlasC");
		Texture ta = Load(a, manager), tb = Load(b, manager), tc = Load(c, manager);
		DrawWithCopyOf(a);

		MelneVelManager.UnloadDynamicallyLoadedTextures(UnloadTexturesStrategy.OnlyWhenUnused, new[] { b }, manager);

		Assert.Null(a.mainTexture);
		Assert.Null(c.mainTexture);
		Assert.False(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(a));
		// Still in memory because the renderer copy uses it, although material a no longer points
		// to it and it is no longer tracked.
		Assert.True(InMemory(ta));
		Assert.False(InMemory(tc));
		Assert.Same(tb, b.mainTexture);
		Assert.True(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(b));
		Assert.True(InMemory(tb));
	}

	[Fact]
	public void SceneOpenedWithoutManagerIsReloadedThroughInitThenPreloadedAndAnnounced()
	{
		Material atlas = Atlas("TestAtlasB");
		var loaded = new List<string>();
		var announced = new List<string>();
		EngineDriver.SceneLoader = scene =>
		{
			loaded.Add(scene);
			if (scene == "Init")
				CreateManager(true).SceneLoaded += announced.Add;
			else
				SceneParts.SceneManager(null, atlas);
		};

		Application.LoadLevel("Level2");
		EngineDriver.RunFrames(4);

		// The scene manager of the first Level2 load finds no manager and sends the game through
		// Init, which then loads Level2 again.
		Assert.Equal(new[] { "Level2", "Init", "Level2" }, loaded);
		Assert.Equal(new[] { "Level2" }, announced);
		Assert.True(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(atlas));
		Assert.Equal(128, atlas.mainTexture.width);
	}

	[Fact]
	public void SceneManagerStartFitsTheCamerasToTheVirtualScreen()
	{
		// A 2:1 screen: at 12 units high it is 24 units wide.
		Screen.width = 1536;
		Screen.height = 768;
		CreateManager(true);
		// The manager gets a frame of its own before the scene manager exists; the second frame
		// runs the scene manager's Start.
		EngineDriver.Frame();
		IglooSceneManager scene = SceneParts.SceneManager(null);
		EngineDriver.Frame();

		Assert.Equal(6f, scene.mainCamera.orthographicSize, 4);
		Assert.Equal(6f, scene.hudCamera.orthographicSize, 4);
		Assert.Equal(24f, scene.GetScreenWorldWidth(), 4);
		// The iPad's 16 units are centred in the 24: a sixth of the width is left on each side.
		Assert.Equal(1f / 6f, scene.mainCamera.rect.x, 4);
		// The HUD camera shows the same 16 of the 24 units: 16 / 24 = 2/3 of the width.
		Assert.Equal(2f / 3f, scene.hudCamera.rect.width, 4);
	}

	[Fact]
	public void DebugGizmosLastTheirLifetime()
	{
		DebugDrawUtility.DrawSphere(Vector3.zero, 2f, Color.red, "target", 1f);
		DebugDrawUtility.DrawRect(Vector3.zero, 4f, 2f, Color.white, "zone0");
		// Same name as the first sphere, so it replaces it: two gizmos are stored, not three.
		DebugDrawUtility.DrawSphere(Vector3.one, 2f, Color.red, "target", 1f);
		GameObject drawer = GameObject.Find("_DebugDrawUtility");
		Assert.Equal(2, StoredGizmos(drawer));

		// The editor's repaints: a gizmo without a lifetime is drawn once, the sphere for 1 s.
		drawer.SendMessage("OnDrawGizmos", SendMessageOptions.RequireReceiver);
		Assert.Equal(1, StoredGizmos(drawer));
		// 61 frames is one past a second at the 60 frames a second RunSeconds counts, so the
		// sphere's 1 s lifetime has ended.
		EngineDriver.RunFrames(61);
		drawer.SendMessage("OnDrawGizmos", SendMessageOptions.RequireReceiver);
		Assert.Equal(0, StoredGizmos(drawer));
	}

	[Fact]
	public void MemoryProfilerListsLoadedTexturesLargestFirst()
	{
		MelneVelManager manager = CreateManager(true);
		Material a = Atlas("TestAtlasA"), c = Atlas("TestAtlasC");
		// c is loaded first, so A coming before C in the list follows its size, not the load
		// order.
		Texture tc = Load(c, manager), ta = Load(a, manager);

		List<IglooMemoryProfileTextureInfo> textures = IglooMemoryProfiler.GetLoadedTextures(true);
		int ia = textures.FindIndex(t => t.texture == ta), ic = textures.FindIndex(t => t.texture == tc);

		Assert.InRange(ia, 0, ic - 1);
		// 256 x 256 ARGB32 with its 9 mips: 349524 bytes, counted as 341 KB.
		Assert.Equal(341 / 1024f, textures[ia].memSizeMb);
		Assert.Equal("TestAtlasA", textures[ia].textureName);
	}

	[Fact]
	public void MemoryProfilerButtonListsTheLoadedTextures()
	{
		Load(Atlas("TestAtlasA"), CreateManager(true));
		new GameObject("Memory Profiler").AddComponent<IglooMemoryProfiler>();
		EngineDriver.Frame();
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);

		EngineDriver.ClickGui("List Loaded Textures");
		EngineDriver.Frame();
		Console.SetOut(console);

		// 0.33 is 341 / 1024 MB rounded to two decimals.
		Assert.Contains(". TestAtlasA (0.33Mb) - ARGB32 mip map: 9", log.ToString());
	}

	// The Init scene's manager with its inspector settings, set before Awake as the scene holds them.
	static MelneVelManager CreateManager(bool simulated, DeviceType device = DeviceType.iPadMediumRes)
	{
		var root = new GameObject("App Manager");
		root.SetActive(false);
		var manager = root.AddComponent<MelneVelManager>();
		manager.useSimulatedDevice = simulated;
		manager.simulatedDevice = device;
		// A default scene that no test loads, so a load of the recorded scene can't be mistaken
		// for it.
		manager.defaultScene = "Intro";
		root.SetActive(true);
		return manager;
	}

	static Material Atlas(string name)
	{
		// A material with no shader; its name is the atlas name its texture is loaded by and the
		// name the profiler reports.
		return new Material((Shader)null) { name = name };
	}

	static Texture Load(Material material, MonoBehaviour by)
	{
		MelneVelManager.DynamicallyLoadTextureForMaterial(material, false, by);
		Assert.True(MelneVelManager.IsTextureDynamicallyLoadedForMaterial(material));
		return material.mainTexture;
	}

	// A live renderer still draws the atlas through its own instance of the material.
	static void DrawWithCopyOf(Material material)
	{
		new GameObject("Banner").AddComponent<MeshRenderer>().material = new Material(material);
	}

	static bool InMemory(Texture texture)
	{
		return Resources.FindObjectsOfTypeAll(typeof(Texture)).Contains(texture);
	}

	static int StoredGizmos(GameObject drawer)
	{
		// Reads the private _gizmos dictionary by reflection; its Count is the number of gizmos
		// still stored.
		FieldInfo gizmos = typeof(DebugDrawUtility).GetField("_gizmos", BindingFlags.Instance | BindingFlags.NonPublic);
		return ((IDictionary)gizmos.GetValue(drawer.GetComponent<DebugDrawUtility>())).Count;
	}
}
