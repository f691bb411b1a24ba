// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, logging, preferences, resources and scenes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Time, input and the scene loader read or forward to Engine's state, so the host drives
	/// frames. Debug and Analytics output goes through Application.Log to the console and to
	/// logMessageReceived. Unlike Unity, where deltaTime changes every frame, it is a fixed frame
	/// duration here.
	/// </summary>
	public static class Time
	{
		public static float time
		{
			get { return Engine.s_Time; }
		}

		public static float deltaTime
		{
			get { return Engine.kFrameDuration; }
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	// Mouse input only: the stand-in has no touch screen.
	public static class Input
	{
		public static bool touchSupported
		{
			get { return false; }
		}

		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Vector3 mousePosition
		{
			get { return Engine.s_MousePosition; }
		}

		/// <summary>
		/// Here only button 0 is reported, for down, held and up; Unity also reports buttons 1 and
		/// 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && Engine.s_MouseDown;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && Engine.s_MouseHeld;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && Engine.s_MouseUp;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1280 by 720, unlike Unity, which gives the real window size.
		/// </summary>
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}

	public enum SystemLanguage
	{
		Chinese,
		English,
		French,
		German,
		Japanese,
		Korean,
		Spanish,
		ChineseSimplified,
		ChineseTraditional,
		Unknown
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static bool isPlaying
		{
			get { return true; }
		}

		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo culture = CultureInfo.CurrentUICulture;
				switch (culture.TwoLetterISOLanguageName)
				{
					case "zh":
						return culture.Name == "zh-Hans" || culture.Name == "zh-CN" || culture.Name == "zh-SG" ? SystemLanguage.ChineseSimplified : SystemLanguage.Chinese;
					case "ja":
						return SystemLanguage.Japanese;
					case "en":
					case "iv":
						return SystemLanguage.English;
					case "fr":
						return SystemLanguage.French;
					case "de":
						return SystemLanguage.German;
					case "ko":
						return SystemLanguage.Korean;
					case "es":
						return SystemLanguage.Spanish;
					default:
						return SystemLanguage.Unknown;
				}
			}
		}

		internal static void ResetLog()
		{
			logMessageReceived = null;
		}

		internal static void Log(string message, LogType type)
		{
			Console.Out.WriteLine(type == LogType.Log ? message : type.ToString().ToUpperInvariant() + ": " + message);
			logMessageReceived?.Invoke(message, string.Empty, type);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Application.Log(Convert.ToString(message, CultureInfo.InvariantCulture), LogType.Log);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Log(string.Format(CultureInfo.InvariantCulture, format, args));
		}

		public static void LogError(object message)
		{
			Application.Log(Convert.ToString(message, CultureInfo.InvariantCulture), LogType.Error);
		}

		/// <summary>
		/// The context object is ignored here; Unity uses it to highlight the object in the editor.
		/// </summary>
		public static void LogError(object message, Object context)
		{
			LogError(message);
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			LogError(string.Format(CultureInfo.InvariantCulture, format, args));
		}

		public static void LogException(Exception exception)
		{
			Application.Log(exception.ToString(), LogType.Exception);
		}
	}

	// In memory: nothing is kept after the program ends.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return s_Values.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			s_Values[key] = value;
		}

		public static void DeleteAll()
		{
			s_Values.Clear();
		}
	}

	// Resources are the assets the host registers with Engine.RegisterResource.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			Object resource = Engine.LoadResource(path);
			GameObject gameObject = resource as GameObject;
			if (gameObject != null && typeof(Component).IsAssignableFrom(typeof(T)))
			{
				return gameObject.GetComponent<T>();
			}
			return resource as T;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public struct LayerMask
	{
		public int value { get; set; }
	}
}

namespace UnityEngine.SceneManagement
{
	// Scenes are those the host registers with Engine.RegisterScene; a load happens at the start of the next frame.
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.LoadScene(sceneName);
		}
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult
	{
		Ok
	}

	// Prints each event instead of sending it.
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			var values = new List<string>();
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					values.Add(string.Format(CultureInfo.InvariantCulture, "{0}={1}", pair.Key, pair.Value));
				}
			}
			Application.Log(string.Format("ANALYTICS: {0} {{{1}}}", customEventName, string.Join(", ", values)), LogType.Log);
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
