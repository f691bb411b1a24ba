// What the Unity scenes and prefabs would hold, built in code: objects, placeholder art (blank sprites and materials)
// and placeholder sounds (a tone per note, pitched to the note).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WELSAVAN.Stepp;

namespace Bird.Player
{
	public static class Assets
	{
		/// <summary>
		/// Parents with worldPositionStays false, so localPosition is taken in the parent's space;
		/// a null parent leaves the object at the root, where local and world position are the
		/// same.
		/// </summary>
		public static GameObject Object(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
		{
			var gameObject = new GameObject(name);
			gameObject.transform.SetParent(parent, false);
			gameObject.transform.localPosition = localPosition;
			return gameObject;
		}

		public static T Object<T>(string name, Transform parent = null, Vector3 localPosition = default(Vector3)) where T : Component
		{
			return Object(name, parent, localPosition).AddComponent<T>();
		}

		// A prefab: built once, in no scene, never awake.
		public static void Prefab(string path, Func<Component> build)
		{
			// The builder returns a component, and the lambda hands the engine that component's
			// GameObject, so each builder only has to return its main script.
			Engine.RegisterResource(path, () => build().gameObject);
		}

		public static Camera MainCamera(Vector3 position, float orthographicSize)
		{
			Camera camera = Object<Camera>("Main Camera", null, position);
			camera.orthographicSize = orthographicSize;
			return camera;
		}

		public static EventSystem EventSystem()
		{
			return Object<EventSystem>("EventSystem");
		}

		public static Button Button(string name, Transform parent, UnityAction onClick)
		{
			Button button = Object<Button>(name, parent);
			button.image = button.gameObject.AddComponent<Image>();
			button.image.sprite = Sprite(name);
			button.onClick.AddListener(onClick);
			return button;
		}

		public static AnimationData Animation(float duration)
		{
			// The curve eases from 0 to 1 over a normalized time of 0 to 1. Only the duration
			// differs between callers.
			return new AnimationData { m_Duration = duration, m_Curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f) };
		}

		public static Sprite Sprite(string name)
		{
			// The sprite carries nothing but its name, which the dump command prints to show which
			// art an object would have.
			return new Sprite { name = name };
		}

		public static Material Material(string name)
		{
			return new Material { name = name };
		}

		public static MusicalScale Scale(params int[] intervals)
		{
			MusicalScale scale = ScriptableObject.CreateInstance<MusicalScale>();
			// The intervals array is stored as passed, not copied.
			scale.m_Intervals = intervals;
			return scale;
		}

		// A Stepp sound bank with a tone of each note.
		public static SoundBank SoundBank(string name, float seconds, params NoteIdentifier[] notes)
		{
			SoundBank soundBank = ScriptableObject.CreateInstance<SoundBank>();
			soundBank.name = name;
			// There is one item per note, in the order given. Each note is cast to the bank's
			// NoteId and gets a tone of the same length.
			soundBank.m_Items = Array.ConvertAll(notes, note => new SoundBankItem { m_NoteId = (NoteId)note, m_AudioClip = Tone(note, seconds) });
			return soundBank;
		}

		public static float Frequency(NoteIdentifier note)
		{
			// This is equal temperament on the note's integer value, with 69 at 440 Hz and 12
			// steps to an octave. For example, 81 gives 440 × 2 = 880 Hz, and 60 gives about 261.6
			// Hz.
			return 440f * Mathf.Pow(2f, ((int)note - 69) / 12f);
		}

		// A tone of the note: a quick attack, then it dies away over its length.
		public static AudioClip Tone(NoteIdentifier note, float seconds, float amplitude = 0.3f)
		{
			return Tone(note.ToString(), seconds, amplitude, Frequency(note));
		}

		public static AudioClip Tone(string name, float seconds, float amplitude, params float[] frequencies)
		{
			// The length is truncated to whole frames of the engine's sample rate.
			int frames = (int)(seconds * Engine.kSampleRate);
			AudioClip clip = AudioClip.Create(name, frames, 1, Engine.kSampleRate, false);
			var data = new float[frames];
			// The attack lasts one hundredth of a second's worth of frames, that is 10 ms.
			int attack = Engine.kSampleRate / 100;
			for (int i = 0; i < frames; i++)
			{
				// The first factor rises linearly from 0 to 1 across the attack and then stays at
				// 1. The second falls linearly from 1 toward 0 at the last frame. At i = attack /
				// 2 the envelope is 0.5 × (1 − i / frames).
				float envelope = Mathf.Min(1f, i / (float)attack) * (1f - i / (float)frames);
				float sum = 0f;
				foreach (float frequency in frequencies)
				{
					sum += Mathf.Sin(2f * Mathf.PI * frequency * i / Engine.kSampleRate);
				}
				// Averaging the sines keeps every sample within ±amplitude, however many
				// frequencies are mixed.
				data[i] = amplitude * envelope * sum / frequencies.Length;
			}
			clip.SetData(data, 0);
			return clip;
		}
	}
}
