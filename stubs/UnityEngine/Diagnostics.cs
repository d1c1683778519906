// Stand-in for Unity's UnityEngine Debug (to the console), Gizmos (no-ops), GUI/GUILayout (buttons pressed through EngineDriver.ClickGui) and editor attributes.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Debug writes to standard output and standard error rather than Unity's log, and the Gizmos
	/// draw calls draw nothing. GUI.Button and GUILayout.Button draw nothing and return true only
	/// for the text set by EngineDriver.ClickGui, during the OnGUI pass.
	/// </summary>
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Console.WriteLine(Text(message)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + Text(message)); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + Text(message)); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class GUI
	{
		public static Matrix4x4 matrix = Matrix4x4.identity;
		/// <summary>The text of the button clicked, during the OnGUI pass of the frame.</summary>
		internal static string clicked;
		public static bool Button(Rect position, string text) { return text == clicked; }
	}

	public static class GUILayout
	{
		public static bool Button(string text) { return text == GUI.clicked; }
		public static string TextArea(string text) { return text; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
}
