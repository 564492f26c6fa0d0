/*
 * Static helpers shared across the game: typed readers for XML attributes, random ranges, a
 * once-per-frame mouse movement test, adding a script by name, and the save folder. Every
 * attribute reader goes through GetAttributeString. That gives an empty string for a null node, a
 * node without attributes or a missing attribute, and each typed reader turns an empty string into
 * its default. Numbers are parsed with the invariant culture, so the decimal mark is '.', and
 * malformed text throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

public static class Tools
{
	public static class Randomize
	{
		public static int Int(int min, int max)
		{
			// Unity's int Range excludes its max, so adding 1 makes it inclusive: Int(1, 3) gives
			// 1, 2 or 3.
			return UnityEngine.Random.Range(min, max + 1);
		}

		public static float Float(float min, float max)
		{
			return UnityEngine.Random.Range(min, max);
		}
	}

	private static Vector3 mLastMouse;
	private static Vector3 mMouse;
	private static int mMouseFrame = -1;

	public static string GetAttributeString(XmlNode node, string name)
	{
		if (node == null || node.Attributes == null)
			return string.Empty;
		XmlAttribute attr = node.Attributes[name];
		if (attr == null)
			return string.Empty;
		return attr.Value;
	}

	public static bool GetAttributeEnabled(XmlNode node, string name)
	{
		// True whenever the attribute exists, even with an empty value, which the typed readers
		// treat as missing.
		return node != null && node.Attributes != null && node.Attributes[name] != null;
	}

	private static float[] Floats(string value, char separator)
	{
		string[] parts = value.Split(separator);
		float[] result = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			result[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		return result;
	}

	public static int GetAttributeInt(XmlNode node, string name)
	{
		string value = GetAttributeString(node, name);
		// A missing attribute gives -1, not 0; " 7 " gives 7.
		if (value == string.Empty)
			return -1;
		return int.Parse(value.Trim(), CultureInfo.InvariantCulture);
	}

	public static float GetAttributeFloat(XmlNode node, string name)
	{
		return GetAttributeFloat(node, name, 0);
	}

	public static float GetAttributeFloat(XmlNode node, string name, float defaultValue)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return defaultValue;
		return float.Parse(value.Trim(), CultureInfo.InvariantCulture);
	}

	public static bool GetAttributeBool(XmlNode node, string name)
	{
		return GetAttributeBool(node, name, false);
	}

	public static bool GetAttributeBool(XmlNode node, string name, bool defaultValue)
	{
		string value = GetAttributeString(node, name).Trim().ToLowerInvariant();
		if (value == string.Empty)
			return defaultValue;
		// Case is ignored: "True" and "1" give true, and any other text, such as "yes", gives
		// false.
		return value == "true" || value == "1";
	}

	public static Vector3 GetAttributeVector3(XmlNode node, string name)
	{
		return GetAttributeVector3(node, name, Vector3.zero);
	}

	public static Vector3 GetAttributeVector3(XmlNode node, string name, Vector3 defaultValue)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return defaultValue;
		return ToVector3(value);
	}

	public static Color GetAttributeColor(XmlNode node, string name)
	{
		return GetAttributeColor(node, name, UnityEngine.Color.white);
	}

	public static Color GetAttributeColor(XmlNode node, string name, Color defaultValue)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return defaultValue;
		float[] c = Floats(value, ',');
		// Components use the 0–255 scale: "255,0,0" gives opaque red, and a fourth part sets
		// alpha. Fewer than three parts throws.
		return new Color(c[0] / 255f, c[1] / 255f, c[2] / 255f, c.Length > 3 ? c[3] / 255f : 1);
	}

	public static Color GetAttributeColorRGBA(XmlNode node, string name)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return UnityEngine.Color.white;
		float[] c = Floats(value, ',');
		// Here the components are already on the 0–1 scale.
		return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1);
	}

	public static Rect GetAttributeRect(XmlNode node, string name)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return new Rect(0, 0, 0, 0);
		float[] r = Floats(value, ',');
		// Needs four parts: x, y, width and height.
		return new Rect(r[0], r[1], r[2], r[3]);
	}

	public static T GetAttributeEnum<T>(XmlNode node, string name)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return default(T);
		// Case is ignored. A missing attribute gives default(T), and an unknown name throws
		// ArgumentException.
		return (T)Enum.Parse(typeof(T), value.Trim(), true);
	}

	public static int[] GetAttributeIntArray(XmlNode node, string name)
	{
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return new int[0];
		string[] parts = value.Split(',');
		int[] result = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
			result[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		return result;
	}

	public static List<Vector2> GetAttributeVector2Array(XmlNode node, string name)
	{
		List<Vector2> result = new List<Vector2>();
		string value = GetAttributeString(node, name);
		if (value == string.Empty)
			return result;
		// Points are separated by ';' and coordinates by ',': "0,0;10,5" gives two points.
		foreach (string point in value.Split(';'))
		{
			float[] p = Floats(point, ',');
			result.Add(new Vector2(p[0], p[1]));
		}
		return result;
	}

	public static Color Color(int r, int g, int b, int a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	public static Vector3 ToVector3(string value)
	{
		float[] v = Floats(value, ',');
		// A missing z becomes 0: "3,4" gives (3, 4, 0).
		return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
	}

	public static bool IsMouseMove()
	{
		// The position is sampled once per frame, so every call within one frame gives the same
		// answer. It is compared with the position sampled in the last frame that called this, and
		// the very first call compares with zero.
		if (mMouseFrame != Time.frameCount)
		{
			mMouseFrame = Time.frameCount;
			mLastMouse = mMouse;
			mMouse = Input.mousePosition;
		}
		return mMouse != mLastMouse;
	}

	public static void AssingScript(GameObject target, string scriptName)
	{
		// An empty name adds nothing.
		if (scriptName != string.Empty)
			target.AddComponent(scriptName);
	}

	public static string GetSavePath()
	{
		string path = Application.persistentDataPath;
		// The folder is created when needed, and the path ends with a separator so a file name can
		// be appended directly.
		Directory.CreateDirectory(path);
		if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
			path += Path.DirectorySeparatorChar;
		return path;
	}
}
