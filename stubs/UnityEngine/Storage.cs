// Stand-in for Unity's UnityEngine.PlayerPrefs (a JSON file in EngineDriver.DataPath) and Resources (files under EngineDriver.ResourcesPath).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Unity's PlayerPrefs also has GetFloat and SetFloat; this stub has neither, though float
	/// entries in the file are still loaded and written back by Save.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _prefs;

		static string FilePath { get { return Path.Combine(EngineDriver.DataPath, "PlayerPrefs.json"); } }

		// Loaded on first access; the file holds one section per value type.
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (_prefs != null)
					return _prefs;
				_prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					var sections = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, JsonElement>>>(File.ReadAllText(FilePath));
					foreach (var section in sections)
						foreach (var entry in section.Value)
							_prefs[entry.Key] = section.Key == "int" ? entry.Value.GetInt32() : section.Key == "float" ? entry.Value.GetSingle() : (object)entry.Value.GetString();
				}
				return _prefs;
			}
		}

		static T Get<T>(string key, T defaultValue) { return Prefs.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void DeleteAll() { Prefs.Clear(); }

		public static void Save()
		{
			var sections = new Dictionary<string, Dictionary<string, object>>
			{
				{ "int", Prefs.Where(p => p.Value is int).ToDictionary(p => p.Key, p => p.Value) },
				{ "float", Prefs.Where(p => p.Value is float).ToDictionary(p => p.Key, p => p.Value) },
				{ "string", Prefs.Where(p => p.Value is string).ToDictionary(p => p.Key, p => p.Value) },
			};
			Directory.CreateDirectory(EngineDriver.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(sections));
		}

		internal static void ResetCache() { _prefs = null; }
	}

	public static class Resources
	{
		static readonly string[] _images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif" };
		static readonly string[] _texts = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] _sounds = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>The first file named <paramref name="path"/> plus an extension whose asset is a
		/// <paramref name="type"/>; null when there is none.</summary>
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(EngineDriver.ResourcesPath ?? "", Path.GetDirectoryName(path) ?? "");
			if (EngineDriver.ResourcesPath == null || !Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f, StringComparer.Ordinal))
			{
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path))
					continue;
				if (!_loaded.TryGetValue(file, out Object asset))
				{
					asset = Read(file);
					if (asset == null)
						continue;
					asset.name = Path.GetFileName(path);
					_loaded[file] = asset;
				}
				if (type.IsInstanceOfType(asset))
					return asset;
			}
			return null;
		}

		static Object Read(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (_texts.Contains(ext))
				return new TextAsset();
			if (_images.Contains(ext))
			{
				// The size is read from a PNG header; other images keep 0 x 0.
				byte[] head = new byte[24];
				using (FileStream s = File.OpenRead(file))
					s.ReadExactly(head, 0, Math.Min(24, (int)s.Length));
				bool png = head[1] == 'P' && head[2] == 'N' && head[3] == 'G';
				// Unity gives every imported image its real width and height, whatever the format.
				return new Texture2D(png ? BigEndian(head, 16) : 0, png ? BigEndian(head, 20) : 0);
			}
			if (_sounds.Contains(ext))
			{
				// The length is read from a WAV header (bytes per second); other sounds keep 0.
				var clip = new AudioClip();
				byte[] head = new byte[44];
				long size;
				using (FileStream s = File.OpenRead(file))
				{
					size = s.Length;
					s.ReadExactly(head, 0, (int)Math.Min(44, size));
				}
				int byteRate = BitConverter.ToInt32(head, 28);
				// Unity reports the real length of every supported sound format; here only a .wav
				// whose byte rate at offset 28 is positive gets one.
				if (ext == ".wav" && byteRate > 0)
					clip.length = (size - 44) / (float)byteRate;
				return clip;
			}
			return null;
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }

		public static void UnloadAsset(Object asset)
		{
			foreach (string key in _loaded.Where(p => p.Value == asset).Select(p => p.Key).ToList())
				_loaded.Remove(key);
		}

		/// <summary>Frees the loaded assets that no scene object reaches through a field of one of its
		/// components: directly, as a material's texture, or in an array, list or dictionary.</summary>
		public static void UnloadUnusedAssets()
		{
			// Unity's UnloadUnusedAssets returns an AsyncOperation; this stub returns nothing and
			// finishes before returning.
			var used = new HashSet<object>(ReferenceEqualityComparer.Instance);
			foreach (GameObject g in EngineDriver.objects)
				foreach (Component c in g.components)
					for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							Reach(f.GetValue(c), used, true);
			foreach (string key in _loaded.Where(p => !used.Contains(p.Value)).Select(p => p.Key).ToList())
				_loaded.Remove(key);
		}

		static void Reach(object value, HashSet<object> used, bool inner)
		{
			if (value is Material m)
				used.Add(m.mainTexture);
			if (value is Object)
				used.Add(value);
			else if (value is IDictionary d && inner)
				foreach (DictionaryEntry x in d)
				{
					Reach(x.Key, used, false);
					Reach(x.Value, used, false);
				}
			else if (value is IEnumerable e && !(value is string) && inner)
				foreach (object x in e)
					Reach(x, used, false);
		}

		/// <summary>Live scene objects of the type plus the loaded assets of it.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindObjectsOfType(type).Cast<Object>().Concat(_loaded.Values.Where(type.IsInstanceOfType)).ToArray();
		}
	}
}
