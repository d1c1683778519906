using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// Does the engine's part for the Init scene, which is not written: creates its objects with the
/// game's real classes, in Unity's script order, and fills the fields that the scene would hold
/// from the data files under 002_AssemblyCSharp/Data.
/// </summary>
public static class InitScene
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions
	{
		IncludeFields = true,
		Converters = { new JsonStringEnumConverter() }
	};

	/// <summary>The folder holding Data/ and Resources/ beside the program.</summary>
	public static string ContentFolder
	{
		get { return AppContext.BaseDirectory; }
	}

	/// <summary>Points the engine at the content and at the folder for persistent state.</summary>
	public static void UseFolders(string stateFolder)
	{
		Directory.CreateDirectory(stateFolder);
		EngineDriver.DataPath = stateFolder;
		EngineDriver.ResourcesPath = Path.Combine(ContentFolder, "Resources");
	}

	/// <summary>
	/// Creates the scene's root, "App Manager", with the managers as its components. The root is
	/// filled while inactive, so that every Awake sees its fields, as in Unity. backendHost is the
	/// address of the game server (GameBribetiaManager.host).
	/// </summary>
	public static GameObject Create(string backendHost)
	{
		GameObject root = new GameObject("App Manager");
		root.SetActive(false);

		MelneVelManager melneVel = root.AddComponent<MelneVelManager>();
		melneVel.defaultScene = "Menu";

		AppManager appManager = root.AddComponent<AppManager>();
		appManager.gameNameIdentifier = "game";
		appManager.askForReview = root.AddComponent<AskForReview>();
		root.AddComponent<IdManager>();
		root.AddComponent<BribetiaHTTP>();
		root.AddComponent<BribetiaAuthManager>();
		root.AddComponent<GameBribetiaManager>().host = backendHost;

		PlayerProfileManager profileManager = root.AddComponent<PlayerProfileManager>();
		GameObject profileObject = new GameObject("Player Profile");
		profileObject.transform.parent = root.transform;
		CastleRaidPlayerProfile profile = profileObject.AddComponent<CastleRaidPlayerProfile>();
		Fill(profile, "CastleRaidPlayerProfile");
		profileManager.playerProfiles = new System.Collections.Generic.List<PlayerProfile> { profile };

		Fill(root.AddComponent<MultiPlayerOptionsManager>(), "MultiPlayerOptionsManager");
		root.AddComponent<IAPManager>();
		root.AddComponent<HummingbirdTracker>().useOur = true;

		CRGameSettingsManager settingsManager = root.AddComponent<CRGameSettingsManager>();
		settingsManager.defaultGameSettings = new CRGameSettings();
		settingsManager.defaultGameSettings.Deserialize((Hashtable)MiniJSON.jsonDecode(ReadData("DefaultGameSettings")));
		Fill(settingsManager, "CRGameSettingsManager");

		root.AddComponent<GameServicesManager>();
		root.AddComponent<GameAchievementsManager>();
		// SoundManager's Awake subscribes to the slideshow manager, so that one comes first.
		SlideshowChapterManager slideshows = root.AddComponent<SlideshowChapterManager>();
		slideshows.chapters = new SlideshowChapter[0];
		GameObject uiBlocker = new GameObject("UI Blocker");
		uiBlocker.transform.parent = root.transform;
		slideshows.uiBlocker = uiBlocker.AddComponent<BoxCollider>();
		Fill(root.AddComponent<SoundManager>(), "SoundManager");
		Fill(root.AddComponent<CastleRaidSoundManager>(), "CastleRaidSoundManager");
		CreateMusicManager(root);

		GameObject fade = new GameObject("Fade To Black");
		fade.transform.parent = root.transform;
		fade.AddComponent<FadeToBlack>().blackSprite = fade.AddComponent<PackedSprite>();

		root.SetActive(true);
		return root;
	}

	static void CreateMusicManager(GameObject root)
	{
		GameObject musicObject = new GameObject("Music");
		musicObject.transform.parent = root.transform;
		MusicManager music = musicObject.AddComponent<MusicManager>();
		// The scene holds one AudioSource per track; the data file names each track's clip.
		foreach (JsonProperty entry in JsonDocument.Parse(ReadData("MusicManager")).RootElement.EnumerateObject())
		{
			FieldInfo field = typeof(MusicManager).GetField(entry.Name);
			if (entry.Value.ValueKind == JsonValueKind.Array)
			{
				AudioSource[] sources = new AudioSource[entry.Value.GetArrayLength()];
				for (int i = 0; i < sources.Length; i++)
				{
					sources[i] = CreateTrack(musicObject, entry.Value[i].GetString());
				}
				field.SetValue(music, sources);
			}
			else if (entry.Value.ValueKind == JsonValueKind.String)
			{
				field.SetValue(music, CreateTrack(musicObject, entry.Value.GetString()));
			}
			else
			{
				field.SetValue(music, entry.Value.Deserialize(field.FieldType, options));
			}
		}
	}

	static AudioSource CreateTrack(GameObject parent, string clipPath)
	{
		GameObject track = new GameObject(Path.GetFileName(clipPath));
		track.transform.parent = parent.transform;
		AudioSource source = track.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = (AudioClip)Resources.Load(clipPath, typeof(AudioClip));
		return source;
	}

	static string ReadData(string name)
	{
		return File.ReadAllText(Path.Combine(ContentFolder, "Data", name + ".json"));
	}

	/// <summary>Sets each field named in the data file on the component, as the scene holds it.</summary>
	static void Fill(Component component, string dataName)
	{
		foreach (JsonProperty entry in JsonDocument.Parse(ReadData(dataName)).RootElement.EnumerateObject())
		{
			FieldInfo field = component.GetType().GetField(entry.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			field.SetValue(component, entry.Value.Deserialize(field.FieldType, options));
		}
	}
}
