// Stand-in for the Unity engine's UI and scene manager (assembly UnityEngine), not the engine: the
// widgets hold their values and draw nothing; there are no scene contents to load.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Dropdown : MonoBehaviour
	{
		private readonly List<string> options = new List<string>();

		private int selected;

		public Text itemText;

		// As in the engine, the value stays within the options.
		public int value
		{
			get => selected;
			set => selected = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
		}

		public void AddOptions(List<string> options) => this.options.AddRange(options);
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public static class SceneManager
	{
		private static int? pending;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		// The scene loads on the next frame, as in the engine.
		public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

		internal static void LoadPending()
		{
			if (pending is int index)
			{
				pending = null;
				sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);
			}
		}

		internal static void Reset()
		{
			pending = null;
			sceneLoaded = null;
		}
	}
}
