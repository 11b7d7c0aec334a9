/*
 * Static logging that writes to the Unity console. When an instance has a console Text, each
 * message is also appended there on its own line, with warnings and errors marked by a prefix.
 */
using UnityEngine;
using UnityEngine.UI;

public class GMALogger : MonoBehaviour
{
	public Text console;

	public bool disable;

	private static GMALogger instance;

	private void Awake()
	{
		// A second logger destroys its whole GameObject; the first is kept.
		if (instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		instance = this;
	}

	public static void Log(string s)
	{
		// Plain messages are dropped when there is no instance, while LogWarning and LogError
		// still reach the Unity console.
		if (instance == null)
		{
			return;
		}
		if (instance.disable)
		{
			return;
		}
		Debug.Log(s);
		if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
		instance.console.text += s;
		instance.console.text += "\n";
	}

	public static void LogWarning(string s)
	{
		if (instance != null && instance.disable)
		{
			return;
		}
		Debug.LogWarning(s);
		if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
		instance.console.text += "!!!!!";
		instance.console.text += s;
		instance.console.text += "\n";
	}

	public static void LogError(string s)
	{
		if (instance != null && instance.disable)
		{
			return;
		}
		Debug.LogError(s);
		if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
		instance.console.text += "?????";
		instance.console.text += s;
		instance.console.text += "\n";
	}

	public static void Clear()
	{
		if (instance == null)
		{
			return;
		}
		if (instance.console == null)
		{
			return;
		}
		instance.console.text = string.Empty;
	}
}
