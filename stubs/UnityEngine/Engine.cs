// Stand-in for the Unity engine (UnityEngine): the player loop. Unity calls the scripts' messages, runs coroutines,
// loads scenes and pumps audio; here the host program (the player, or a test) drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const int kSampleRate = 48000;
		public const int kChannelCount = 2;
		public const int kBlockFrameCount = 1024;
		public const float kFrameDuration = 1f / 60f;

		internal sealed class Scene
		{
			public readonly string m_Name;
			public bool m_Running;

			public Scene(string name)
			{
				m_Name = name;
			}
		}

		sealed class ComponentState
		{
			public bool m_Awake;
			public bool m_Enabled;
			public bool m_Started;
		}

		static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<Object>> s_ResourceBuilders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly Dictionary<Component, ComponentState> s_States = new Dictionary<Component, ComponentState>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		internal static readonly List<AudioClip> s_LoadingClips = new List<AudioClip>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal static Scene s_DontDestroyOnLoadScene;
		static Scene s_ActiveScene;
		static Scene s_BuildingScene;
		static string s_PendingScene;
		static int s_AssetDepth;
		static int s_ConstructingDepth;

		internal static float s_Time;
		internal static int s_FrameCount;
		internal static long s_RenderedFrames;

		internal static Vector3 s_MousePosition;
		internal static bool s_MouseHeld;
		internal static bool s_MouseDown;
		internal static bool s_MouseUp;

		// The mixed audio, one block of kBlockFrameCount interleaved frames at a time.
		public static event Action<float[]> AudioBlockMixed;

		static Engine()
		{
			Reset();
		}

		// Host

		public static void Reset()
		{
			foreach (GameObject gameObject in s_GameObjects.ToArray())
			{
				gameObject.DestroyNow();
			}
			s_SceneBuilders.Clear();
			s_ResourceBuilders.Clear();
			s_Resources.Clear();
			s_GameObjects.Clear();
			s_States.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			s_LoadingClips.Clear();
			Audio.AudioMixerSnapshot.s_Current = null;
			AudioBlockMixed = null;
			Application.ResetLog();
			s_DontDestroyOnLoadScene = new Scene("DontDestroyOnLoad") { m_Running = true };
			s_ActiveScene = new Scene(string.Empty) { m_Running = true };
			s_BuildingScene = null;
			s_PendingScene = null;
			s_AssetDepth = 0;
			s_ConstructingDepth = 0;
			s_Time = 0f;
			s_FrameCount = 0;
			s_RenderedFrames = 0;
			s_MouseHeld = s_MouseDown = s_MouseUp = false;
			PlayerPrefs.DeleteAll();
			EventSystems.EventSystem.current = null;
		}

		public static void RegisterScene(string name, Action build)
		{
			s_SceneBuilders[name] = build;
		}

		public static void RegisterResource(string path, Func<Object> build)
		{
			s_ResourceBuilders[path] = build;
		}

		// Builds an asset, such as a prefab: objects that belong to no scene and never wake.
		public static T BuildAsset<T>(Func<T> build)
		{
			s_AssetDepth++;
			try
			{
				return build();
			}
			finally
			{
				s_AssetDepth--;
			}
		}

		public static string ActiveSceneName
		{
			get { return s_ActiveScene.m_Name; }
		}

		public static IEnumerable<GameObject> GameObjects
		{
			get { return LoadedGameObjects(); }
		}

		public static void SetMouse(Vector2 position, bool held)
		{
			// A press and a release before the next frame are both reported in it, as Unity does.
			s_MouseDown |= held && !s_MouseHeld;
			s_MouseUp |= !held && s_MouseHeld;
			s_MouseHeld = held;
			s_MousePosition = position;
		}

		public static void RunFrame()
		{
			if (s_PendingScene != null)
			{
				string sceneName = s_PendingScene;
				s_PendingScene = null;
				LoadSceneNow(sceneName);
			}

			s_FrameCount++;
			// Unlike Unity, where time follows real elapsed time, each RunFrame advances time by a
			// fixed 1/60 s, so after 60 frames s_Time is 1.0 however fast or slowly the host calls
			// it.
			s_Time += kFrameDuration;

			foreach (AudioClip clip in s_LoadingClips)
			{
				clip.FinishLoading();
			}
			s_LoadingClips.Clear();

			foreach (Component component in LiveComponents())
			{
				ComponentState state = StateOf(component);
				if (state.m_Enabled && !state.m_Started && IsRunning(component))
				{
					state.m_Started = true;
					Send(component, "Start");
				}
			}

			foreach (Component component in LiveComponents())
			{
				ComponentState state = StateOf(component);
				if (state.m_Enabled && state.m_Started && IsRunning(component))
				{
					Send(component, "Update");
				}
			}

			RunCoroutines();
			ProcessDestroyQueue();
			RenderAudio();
			ProcessDestroyQueue();

			s_MouseDown = s_MouseUp = false;
		}

		// Quits as closing the application does: the objects of every scene are destroyed.
		public static void Quit()
		{
			// Unity sends OnApplicationQuit to scripts before quitting, and this stub sends no
			// such message; it only destroys the root objects of the running scenes.
			foreach (GameObject gameObject in LoadedGameObjects().Where(g => g.transform.parent == null))
			{
				gameObject.DestroyNow();
			}
		}

		// Scenes and resources

		internal static bool LoadScene(string name)
		{
			if (!s_SceneBuilders.ContainsKey(name))
			{
				Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.", name));
				return false;
			}
			s_PendingScene = name;
			return true;
		}

		static void LoadSceneNow(string name)
		{
			foreach (GameObject gameObject in s_GameObjects.Where(g => g.m_Scene == s_ActiveScene && g.transform.parent == null).ToArray())
			{
				gameObject.DestroyNow();
			}

			var scene = new Scene(name);
			s_BuildingScene = scene;
			try
			{
				s_SceneBuilders[name]();
			}
			finally
			{
				s_BuildingScene = null;
			}

			s_ActiveScene = scene;
			scene.m_Running = true;
			foreach (GameObject gameObject in s_GameObjects.Where(g => g.m_Scene == scene && g.transform.parent == null).ToArray())
			{
				Activate(gameObject);
			}
		}

		internal static Object LoadResource(string path)
		{
			Object resource;
			if (!s_Resources.TryGetValue(path, out resource))
			{
				Func<Object> build;
				if (!s_ResourceBuilders.TryGetValue(path, out build))
				{
					return null;
				}
				resource = BuildAsset(build);
				s_Resources[path] = resource;
			}
			return resource;
		}

		internal static Scene SceneForNewObject()
		{
			if (s_AssetDepth > 0 && s_ConstructingDepth == 0)
			{
				return null;
			}
			return s_BuildingScene ?? s_ActiveScene;
		}

		internal static IDisposable Constructing()
		{
			s_ConstructingDepth++;
			return new Scope(() => s_ConstructingDepth--);
		}

		sealed class Scope : IDisposable
		{
			readonly Action m_Exit;

			public Scope(Action exit)
			{
				m_Exit = exit;
			}

			public void Dispose()
			{
				m_Exit();
			}
		}

		internal static void Register(GameObject gameObject)
		{
			s_GameObjects.Add(gameObject);
		}

		internal static void Unregister(GameObject gameObject)
		{
			s_GameObjects.Remove(gameObject);
		}

		internal static IEnumerable<GameObject> LoadedGameObjects()
		{
			return s_GameObjects.Where(g => g.m_Scene != null && g.m_Scene.m_Running && !g.m_Destroyed).ToArray();
		}

		static IEnumerable<Component> LiveComponents()
		{
			return LoadedGameObjects().SelectMany(g => g.m_Components).ToArray();
		}

		static bool IsRunning(Component component)
		{
			GameObject gameObject = component.gameObject;
			return !component.m_Destroyed && gameObject.m_Scene != null && gameObject.m_Scene.m_Running
				&& s_ConstructingDepth == 0 && gameObject.activeInHierarchy;
		}

		// Messages

		static ComponentState StateOf(Component component)
		{
			ComponentState state;
			if (!s_States.TryGetValue(component, out state))
			{
				state = new ComponentState();
				s_States[component] = state;
			}
			return state;
		}

		static MethodInfo Message(Type type, string name)
		{
			Dictionary<string, MethodInfo> messages;
			if (!s_Messages.TryGetValue(type, out messages))
			{
				messages = new Dictionary<string, MethodInfo>();
				s_Messages[type] = messages;
			}
			MethodInfo method;
			if (!messages.TryGetValue(name, out method))
			{
				for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name);
				}
				messages[name] = method;
			}
			return method;
		}

		static void Send(Component component, string name, params object[] arguments)
		{
			if (!(component is MonoBehaviour))
			{
				return;
			}
			MethodInfo method = Message(component.GetType(), name);
			if (method == null)
			{
				return;
			}
			try
			{
				method.Invoke(component, method.GetParameters().Length == 0 ? null : arguments);
			}
			catch (TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException);
			}
		}

		// Activation: Awake and OnEnable when a component first becomes active in a running scene; OnDisable when it stops.

		internal static void Activate(GameObject gameObject)
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (Component component in gameObject.m_Components.ToArray())
			{
				if (!IsRunning(component))
				{
					return;
				}
				ComponentState state = StateOf(component);
				if (!state.m_Awake)
				{
					state.m_Awake = true;
					component.EngineAwake();
					Send(component, "Awake");
				}
				EnableComponent(component, state);
			}
			foreach (Transform child in gameObject.transform.m_Children.ToArray())
			{
				Activate(child.gameObject);
			}
		}

		static void EnableComponent(Component component, ComponentState state)
		{
			Behaviour behaviour = component as Behaviour;
			if (!state.m_Enabled && (behaviour == null || behaviour.enabled) && IsRunning(component))
			{
				state.m_Enabled = true;
				Send(component, "OnEnable");
			}
		}

		internal static void Deactivate(GameObject gameObject, bool destroying)
		{
			foreach (Component component in gameObject.m_Components.ToArray())
			{
				DeactivateComponent(component, destroying);
			}
			foreach (Transform child in gameObject.transform.m_Children.ToArray())
			{
				Deactivate(child.gameObject, destroying);
			}
			foreach (Coroutine coroutine in s_Coroutines.Where(c => c.m_Owner.gameObject == gameObject))
			{
				coroutine.m_Done = true;
			}
		}

		internal static void DeactivateComponent(Component component, bool destroying)
		{
			ComponentState state;
			if (!s_States.TryGetValue(component, out state))
			{
				return;
			}
			if (state.m_Enabled)
			{
				state.m_Enabled = false;
				Send(component, "OnDisable");
			}
			if (destroying)
			{
				if (state.m_Awake)
				{
					Send(component, "OnDestroy");
				}
				s_States.Remove(component);
				foreach (Coroutine coroutine in s_Coroutines.Where(c => c.m_Owner == component))
				{
					coroutine.m_Done = true;
				}
			}
		}

		internal static void ActiveChanged(GameObject gameObject, bool wasActive)
		{
			bool isActive = gameObject.activeInHierarchy;
			if (isActive && !wasActive)
			{
				Activate(gameObject);
			}
			else if (!isActive && wasActive)
			{
				Deactivate(gameObject, false);
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			ComponentState state;
			if (!s_States.TryGetValue(behaviour, out state) || !state.m_Awake)
			{
				return;
			}
			if (behaviour.enabled)
			{
				EnableComponent(behaviour, state);
			}
			else if (state.m_Enabled)
			{
				state.m_Enabled = false;
				Send(behaviour, "OnDisable");
			}
		}

		internal static bool IsEnabled(Component component)
		{
			ComponentState state;
			return s_States.TryGetValue(component, out state) && state.m_Enabled;
		}

		// Destruction happens at the end of the frame, as in Unity.

		internal static void QueueDestroy(Object obj)
		{
			if (!s_DestroyQueue.Contains(obj))
			{
				s_DestroyQueue.Add(obj);
			}
		}

		static void ProcessDestroyQueue()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object obj = s_DestroyQueue[0];
				s_DestroyQueue.RemoveAt(0);
				obj.DestroyNow();
			}
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { m_Owner = owner, m_Routine = routine };
			coroutine.m_Stack.Push(routine);
			s_Coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine coroutine in s_Coroutines)
			{
				if (coroutine.m_Owner == owner && (routine == null || coroutine.m_Routine == routine))
				{
					coroutine.m_Done = true;
				}
			}
		}

		static void Step(Coroutine coroutine)
		{
			while (!coroutine.m_Done)
			{
				IEnumerator top = coroutine.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					moved = false;
					coroutine.m_Stack.Clear();
				}
				if (coroutine.m_Done)
				{
					return;
				}
				if (!moved)
				{
					if (coroutine.m_Stack.Count > 0)
					{
						coroutine.m_Stack.Pop();
					}
					if (coroutine.m_Stack.Count == 0)
					{
						coroutine.m_Done = true;
					}
					continue;
				}

				object current = top.Current;
				// Any other yielded object only waits until the next frame's coroutine pass,
				// whereas Unity resumes a WaitForEndOfFrame at the end of the same frame.
				coroutine.m_ResumeFrame = s_FrameCount + 1;
				coroutine.m_ResumeTime = 0f;
				coroutine.m_WaitingFor = null;
				if (current is IEnumerator nested)
				{
					coroutine.m_Stack.Push(nested);
					continue;
				}
				if (current is WaitForSeconds wait)
				{
					coroutine.m_ResumeTime = s_Time + wait.m_Seconds;
				}
				else if (current is Coroutine other)
				{
					coroutine.m_WaitingFor = other;
				}
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (Coroutine coroutine in s_Coroutines.ToArray())
			{
				bool ready = !coroutine.m_Done && s_FrameCount >= coroutine.m_ResumeFrame && s_Time >= coroutine.m_ResumeTime
					&& (coroutine.m_WaitingFor == null || coroutine.m_WaitingFor.m_Done);
				if (ready)
				{
					Step(coroutine);
				}
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// Audio: for each playing AudioSource, its clip, then its GameObject's filters in component order, then its volume.

		static void RenderAudio()
		{
			// Unlike Unity, which mixes audio on its own audio thread and calls OnAudioFilterRead
			// there, this stub mixes on the main thread at the end of RunFrame. It renders
			// 1024-frame blocks, each 1024 / 48000 ≈ 21.3 ms long and so longer than one 1/60 s
			// frame, while dspTime plus one block still fits within s_Time. Filters run only for
			// MonoBehaviours that Engine counts as enabled, in component order.
			double blockDuration = (double)kBlockFrameCount / kSampleRate;
			while (AudioSettings.dspTime + blockDuration <= s_Time)
			{
				var mix = new float[kBlockFrameCount * kChannelCount];
				var block = new float[mix.Length];
				foreach (AudioSource source in LiveComponents().OfType<AudioSource>().ToArray())
				{
					if (!IsRunning(source) || !source.enabled || !source.isPlaying)
					{
						continue;
					}
					Array.Clear(block, 0, block.Length);
					source.Render(block);
					foreach (Component component in source.gameObject.m_Components.ToArray())
					{
						if (component is MonoBehaviour behaviour && IsEnabled(behaviour) && Message(behaviour.GetType(), "OnAudioFilterRead") != null)
						{
							Send(behaviour, "OnAudioFilterRead", block, kChannelCount);
						}
					}
					float volume = source.volume * Audio.AudioMixerSnapshot.Volume;
					for (int i = 0; i < mix.Length; i++)
					{
						mix[i] += block[i] * volume;
					}
				}
				s_RenderedFrames += kBlockFrameCount;
				AudioBlockMixed?.Invoke(mix);
			}
		}
	}
}
