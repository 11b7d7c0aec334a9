// Stand-in for the Unity engine (assembly UnityEngine), not the engine: objects, components and the
// frame loop, with only the members that the game's scripts call. A host (the example, the tests)
// builds the objects and runs each frame with Engine.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object other) => this == other as Object;

		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj) => DestroyImmediate(obj);

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			obj.destroyed = true;
			if (obj is GameObject gameObject)
			{
				gameObject.components.ToList().ForEach(DestroyImmediate);
			}
			else if (obj is MonoBehaviour behaviour)
			{
				behaviour.gameObject.components.Remove(behaviour);
				Engine.behaviours.Remove(behaviour);
				if (behaviour.awoken)
				{
					behaviour.Call("OnDestroy");
				}
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Engine.behaviours.OfType<T>().FirstOrDefault();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public bool activeSelf { get; private set; } = true;

		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			// Like the engine's serializer, a public list field that is null gets an empty list.
			foreach (FieldInfo field in typeof(T).GetFields())
			{
				if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) && field.GetValue(component) == null)
				{
					field.SetValue(component, Activator.CreateInstance(field.FieldType));
				}
			}
			if (component is MonoBehaviour behaviour)
			{
				Engine.behaviours.Add(behaviour);
				if (activeSelf)
				{
					behaviour.Wake();
				}
			}
			return component;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value)
			{
				components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => behaviour.Wake());
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		internal bool started;

		internal void Wake()
		{
			if (!awoken && !destroyed)
			{
				awoken = true;
				Call("Awake");
			}
		}

		// The engine finds a behaviour's message methods by name, private ones included.
		internal void Call(string message)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			if (method != null)
			{
				Engine.Guard(() => method.Invoke(this, null));
			}
		}

		// Runs the coroutine at once up to its first yield, as the engine does.
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Step(new Engine.Routine { owner = this, routine = routine });
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	/// <summary>
	/// The engine's part: a host calls RunFrame for each frame, and Reset to end the game.
	/// </summary>
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;

			public IEnumerator routine;

			public int frame;

			public float time;
		}

		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		private static readonly List<Routine> routines = new List<Routine>();

		private static int frame;

		private static float time;

		/// <summary>
		/// One frame of the given length: a pending scene load, Start once before a behaviour's first
		/// Update, Update on each enabled behaviour of an active object, then the coroutines.
		/// </summary>
		public static void RunFrame(float seconds)
		{
			frame++;
			Time.unscaledDeltaTime = seconds;
			Time.deltaTime = seconds * Time.timeScale;
			time += Time.deltaTime;
			Guard(SceneManager.LoadPending);
			foreach (MonoBehaviour behaviour in Running())
			{
				if (!behaviour.started)
				{
					behaviour.started = true;
					behaviour.Call("Start");
				}
			}
			Running().ForEach(behaviour => behaviour.Call("Update"));
			foreach (Routine routine in routines.ToList())
			{
				if (frame >= routine.frame && time >= routine.time)
				{
					Step(routine);
				}
			}
		}

		/// <summary>
		/// Ends the game: destroys every object and drops coroutines, scene handlers and a pending load.
		/// </summary>
		public static void Reset()
		{
			behaviours.ToList().ForEach(behaviour => Object.DestroyImmediate(behaviour.gameObject));
			routines.Clear();
			SceneManager.Reset();
		}

		private static List<MonoBehaviour> Running()
		{
			return behaviours.Where(behaviour => behaviour.enabled && behaviour.gameObject.activeSelf).ToList();
		}

		// null resumes next frame, WaitForSeconds once that much scaled time has passed.
		internal static void Step(Routine routine)
		{
			routines.Remove(routine);
			bool more = false;
			Guard(() => more = routine.owner != null && routine.routine.MoveNext());
			if (more)
			{
				WaitForSeconds wait = routine.routine.Current as WaitForSeconds;
				routine.frame = frame + 1;
				routine.time = time + (wait == null ? 0f : wait.seconds);
				routines.Add(routine);
			}
		}

		// As in the engine, an exception from a script is logged and the frame goes on.
		internal static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError(e is TargetInvocationException ? e.InnerException : e);
			}
		}
	}
}
