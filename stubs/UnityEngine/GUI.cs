/*
 * Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent) used by debug windows: the
 * engine is not here and no OnGUI pass runs, so nothing is drawn or clicked; the calls hand back the values given.
 */
using System;

namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize;
		public float fixedWidth;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { fontSize = other.fontSize; fixedWidth = other.fixedWidth; }

		// No font is here: a line is as high as the font size.
		public float CalcHeight(GUIContent content, float width) { return content.text.Split('\n').Length * fontSize; }
	}

	public class GUISkin : Object
	{
		public GUIStyle textArea = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin = new GUISkin();

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return clientRect; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static string TextArea(Rect position, string text, GUIStyle style) { return text; }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }

		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void BeginVertical(string text, string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
