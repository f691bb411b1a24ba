using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Bird
{
	/// <summary>
	/// Moves from scene to scene: unloads the current scene's ILoadables, loads the next scene, loads its ILoadables,
	/// then tells its ISceneTransitionResponders. It is kept across scenes.
	/// </summary>
	public class SceneTransitionManager : MonoBehaviour
	{
		private const string kMenuSceneName = "Menu";

		private static SceneTransitionManager s_SharedTransitionManager;

		private bool m_IsTransitioning;

		/// <summary>
		/// Created on first use and kept across scene loads, so one instance guards every
		/// transition.
		/// </summary>
		public static SceneTransitionManager SharedTransitionManager
		{
			get
			{
				if (s_SharedTransitionManager == null)
				{
					GameObject gameObject = new GameObject("Scene Transition Manager");
					DontDestroyOnLoad(gameObject);
					s_SharedTransitionManager = gameObject.AddComponent<SceneTransitionManager>();
				}
				return s_SharedTransitionManager;
			}
		}

		public void TransitionToMenu()
		{
			TransitionToScene(kMenuSceneName);
		}

		public void TransitionToScene(string sceneName)
		{
			// A request made during a transition is refused, not queued.
			if (m_IsTransitioning)
			{
				Debug.LogErrorFormat("Cannot transition to scene '{0}'. A transition is in progress.", sceneName);
				return;
			}

			StartCoroutine(TransitionRoutine(sceneName));
		}

		private IEnumerator TransitionRoutine(string sceneName)
		{
			m_IsTransitioning = true;

			// Unload runs before LoadScene while the old scene's objects still exist; each one
			// finishes before the next starts.
			foreach (ILoadable loadable in SceneObjects<ILoadable>())
			{
				yield return loadable.Unload();
			}

			SceneManager.LoadScene(sceneName);

			// The scene loads at the start of the next frame.
			yield return null;

			foreach (ILoadable loadable in SceneObjects<ILoadable>())
			{
				yield return loadable.Load();
			}

			// Responders run only after every ILoadable has loaded.
			foreach (ISceneTransitionResponder responder in SceneObjects<ISceneTransitionResponder>())
			{
				responder.OnSceneTransitionComplete();
			}

			m_IsTransitioning = false;
		}

		private static T[] SceneObjects<T>()
		{
			// Finds active MonoBehaviours of any type that implement T.
			return FindObjectsOfType<MonoBehaviour>().OfType<T>().ToArray();
		}
	}
}
