// The player's commands: frames, mouse and pointer input, button clicks, and what the scene shows and sounds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bird.Player
{
	/// <summary>
	/// Parses one text command at a time and drives the engine frame by frame. It keeps every mixed
	/// audio block so that levels can be measured and the whole run written out.
	/// </summary>
	public class Player
	{
		/// <summary>
		/// Every block the engine mixes is appended here in order for the whole run. Level reads a
		/// tail of it, and WriteWav reads all of it.
		/// </summary>
		readonly List<float[]> m_Mix = new List<float[]>();
		/// <summary>
		/// This is the index in m_Mix of the first block that Level has not yet measured.
		/// </summary>
		int m_LevelStart;

		public Player()
		{
			// The block array is stored as received; it is not copied.
			Engine.AudioBlockMixed += block => m_Mix.Add(block);
			Scenes.Register();
		}

		public void Start(string sceneName)
		{
			SceneTransitionManager.SharedTransitionManager.TransitionToScene(sceneName);
		}

		public void Execute(string line)
		{
			// Everything from the first '#' on is dropped, even a '#' that falls inside quotes.
			int comment = line.IndexOf('#');
			// A name that holds spaces is given in quotes.
			string[] words = Regex.Matches(comment >= 0 ? line.Substring(0, comment) : line, "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
			// A blank or comment-only line does nothing.
			if (words.Length == 0)
			{
				return;
			}

			// A command with too few words fails on a words[n] index and is reported by the catch
			// below. A word that is not a number throws FormatException from Number, which is not
			// caught here.
			try
			{
				switch (words[0])
				{
					case "wait":
						Wait(Number(words[1]));
						break;
					case "mouse":
						// In "mouse phase x y", any phase other than "up" counts as pressed. One
						// frame then runs so the scene sees the new state.
						Engine.SetMouse(new Vector2(Number(words[2]), Number(words[3])), words[1] != "up");
						Engine.RunFrame();
						break;
					case "pointer":
						// In "pointer phase id name x y", the id is parsed as a float and
						// truncated to an int.
						Pointer(words[1], (int)Number(words[2]), words[3], new Vector2(Number(words[4]), Number(words[5])));
						break;
					case "click":
						Click(words[1]);
						break;
					case "dump":
						Dump();
						break;
					case "level":
						Console.Out.WriteLine(Level());
						break;
					default:
						Console.Out.WriteLine("Unknown command: " + line);
						break;
				}
			}
			catch (IndexOutOfRangeException)
			{
				Console.Out.WriteLine("Missing words in: " + line);
			}
		}

		static float Number(string word)
		{
			// The invariant culture makes "0.5" parse the same under every system locale.
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		public static void Wait(float seconds)
		{
			// Seconds are rounded to whole frames; at a frame duration of 1/60 s, "wait 0.1" runs
			// 6 frames. Zero or negative seconds run none.
			int frames = Mathf.RoundToInt(seconds / Engine.kFrameDuration);
			for (int i = 0; i < frames; i++)
			{
				Engine.RunFrame();
			}
		}

		// A name or a path; a path may end in a child's index: "Birds/1".
		static GameObject Find(string name)
		{
			// An exact match wins. Only when it fails, and the text after the last slash is an
			// integer, is that text read as a child index. For example, "Birds/1" becomes child 1
			// of "Birds".
			GameObject gameObject = GameObject.Find(name);
			int slash = name.LastIndexOf('/');
			int index;
			// With slash > 0 required, a name that begins with its only slash is never split.
			if (gameObject == null && slash > 0 && int.TryParse(name.Substring(slash + 1), out index))
			{
				GameObject parent = GameObject.Find(name.Substring(0, slash));
				// An index outside the parent's children gives null and the message below, the
				// same as an unknown name.
				gameObject = parent != null && index >= 0 && index < parent.transform.childCount ? parent.transform.GetChild(index).gameObject : null;
			}
			if (gameObject == null)
			{
				Console.Out.WriteLine("No active object named " + name);
			}
			return gameObject;
		}

		// A pointer event to the object's enabled handlers, as the event system sends it; one frame runs. Where the object
		// has a collider, the raycast is on it only if the screen point falls on it: a down or click that misses reaches
		// no handler, and a drag or up that misses carries a raycast on nothing.
		public static void Pointer(string phase, int pointerId, string name, Vector2 screenPosition)
		{
			GameObject target = Find(name);
			if (target == null)
			{
				return;
			}

			Vector3 worldPosition;
			bool hit = Raycast(target, Camera.main, screenPosition, out worldPosition);
			// A drag or up that misses still reaches the handlers, with an empty raycast and no
			// hovered objects.
			if (!hit && (phase == "down" || phase == "click"))
			{
				Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} is not at {1} {2}", name, screenPosition.x, screenPosition.y));
				Engine.RunFrame();
				return;
			}

			var eventData = new PointerEventData
			{
				pointerId = pointerId,
				position = screenPosition,
				pointerCurrentRaycast = hit ? new RaycastResult { gameObject = target, worldPosition = worldPosition } : new RaycastResult(),
				hovered = hit ? new List<GameObject> { target } : new List<GameObject>()
			};

			EventSystem eventSystem = EventSystem.current;
			if (eventSystem != null)
			{
				// The pointer counts as over the target only while a down or drag hits it. An up,
				// a click or a miss clears it.
				eventSystem.SetPointerOverGameObject(pointerId, !hit || phase == "up" || phase == "click" ? null : target);
			}

			// Each enabled script on the target that implements the phase's interface is called.
			// Disabled scripts are skipped. An unknown phase calls nothing but still runs a frame.
			foreach (MonoBehaviour handler in target.GetComponents<MonoBehaviour>().Where(h => h.enabled))
			{
				switch (phase)
				{
					case "down":
						(handler as IPointerDownHandler)?.OnPointerDown(eventData);
						break;
					case "drag":
						(handler as IDragHandler)?.OnDrag(eventData);
						break;
					case "up":
						(handler as IPointerUpHandler)?.OnPointerUp(eventData);
						break;
					case "click":
						(handler as IPointerClickHandler)?.OnPointerClick(eventData);
						break;
				}
			}
			Engine.RunFrame();
		}

		// Where the screen point, seen along the main camera's view, meets the object's box collider, as a physics
		// raycaster finds it. An object without one, such as a UI graphic, is met on its plane.
		static bool Raycast(GameObject target, Camera camera, Vector2 screenPosition, out Vector3 worldPosition)
		{
			Vector3 forward = camera.transform.forward;
			// At depth 0 the point lies in the camera's own plane. The ray runs from there along
			// the camera's forward direction, which matches an orthographic view.
			Vector3 origin = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
			BoxCollider collider = target.GetComponent<BoxCollider>();
			if (collider == null)
			{
				// This is the point on the ray level with the target's position along forward.
				// Without a box there is always a hit.
				worldPosition = origin + forward * Vector3.Dot(target.transform.position - origin, forward);
				return true;
			}

			// The slab test works in the collider's local space, centered on its box, so the
			// target's position, rotation and scale are all accounted for.
			Vector3 from = target.transform.InverseTransformPoint(origin) - collider.center;
			// This is one world unit along forward, expressed in local space. The distances t
			// found below are therefore world distances from the origin.
			Vector3 along = target.transform.InverseTransformPoint(origin + forward) - collider.center - from;
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			foreach (Vector3 axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
			{
				float halfSize = Vector3.Dot(collider.size, axis) / 2f;
				float start = Vector3.Dot(from, axis);
				float step = Vector3.Dot(along, axis);
				// A ray parallel to an axis either lies within that slab, which puts no limit on
				// it, or lies outside it, where exit becomes −∞ so the test fails.
				if (step == 0f)
				{
					exit = Math.Abs(start) > halfSize ? float.NegativeInfinity : exit;
					continue;
				}
				float near = (-halfSize - start) / step;
				float far = (halfSize - start) / step;
				// Enter is the latest entry and exit the earliest exit over the three axes. For a
				// box of size 3 whose z-slab is met with start −5 and step 1, near is (−1.5 + 5) /
				// 1 = 3.5 and far is 6.5.
				enter = Math.Max(enter, Math.Min(near, far));
				exit = Math.Min(exit, Math.Max(near, far));
			}
			worldPosition = origin + forward * enter;
			// A ray that starts inside the box has a negative enter, so worldPosition then lies
			// behind the origin.
			return enter <= exit;
		}

		// The button on the object fires, or its toggle flips, if it is interactable.
		public static void Click(string name)
		{
			GameObject target = Find(name);
			if (target == null)
			{
				return;
			}

			Button button = target.GetComponent<Button>();
			Toggle toggle = target.GetComponent<Toggle>();
			// The button is checked first. A non-interactable button falls through to a toggle on
			// the same object.
			if (button != null && button.IsInteractable())
			{
				button.onClick.Invoke();
			}
			else if (toggle != null && toggle.IsInteractable())
			{
				// No frame runs after a click; a following wait or command advances the scene.
				toggle.isOn = !toggle.isOn;
			}
			else
			{
				Console.Out.WriteLine(name + " is not an interactable button or toggle");
			}
		}

		static void Dump()
		{
			// Only objects active in the hierarchy are listed, in the order Engine.GameObjects
			// gives.
			foreach (GameObject gameObject in Engine.GameObjects.Where(g => g.activeInHierarchy))
			{
				Transform transform = gameObject.transform;
				// Path gives the root-to-object names joined with '/', the same form that Find
				// accepts.
				string line = string.Format(CultureInfo.InvariantCulture, "{0} position {1} rotation {2} scale {3}", Path(transform), transform.position, transform.eulerAngles, transform.lossyScale);
				Renderer renderer = gameObject.GetComponent<Renderer>();
				Graphic graphic = gameObject.GetComponent<Graphic>();
				Camera camera = gameObject.GetComponent<Camera>();
				// A renderer takes precedence over a UI graphic. Camera size is appended in either
				// case.
				if (renderer != null)
				{
					line += string.Format(" {0} enabled {1} color {2}", renderer.GetType().Name, renderer.enabled, Shown(renderer));
					line += SpriteName((renderer as SpriteRenderer)?.sprite);
					Material material = renderer.sharedMaterial;
					// Every float property of the shared material is printed to 3 decimals. With
					// no material there are none.
					foreach (string property in material != null ? material.GetPropertyNames(MaterialPropertyType.Float) : new string[0])
					{
						line += string.Format(CultureInfo.InvariantCulture, " {0} {1:0.000}", property, material.GetFloat(property));
					}
				}
				else if (graphic != null)
				{
					line += string.Format(" {0} enabled {1} color {2}", graphic.GetType().Name, graphic.enabled, graphic.color);
					Image image = graphic as Image;
					if (image != null)
					{
						line += SpriteName(image.sprite) + string.Format(CultureInfo.InvariantCulture, " fill {0:0.000}", image.fillAmount);
					}
				}
				if (camera != null)
				{
					line += string.Format(CultureInfo.InvariantCulture, " Camera size {0:0.00}", camera.orthographicSize);
				}
				Console.Out.WriteLine(line);
			}
		}

		static string SpriteName(Sprite sprite)
		{
			return sprite != null ? " sprite " + sprite.name : "";
		}

		static string Path(Transform transform)
		{
			return transform.parent == null ? transform.name : Path(transform.parent) + "/" + transform.name;
		}

		static Color Shown(Renderer renderer)
		{
			var block = new MaterialPropertyBlock();
			renderer.GetPropertyBlock(block);
			Vector4 color = block.GetVector("_Color");
			SpriteRenderer sprite = renderer as SpriteRenderer;
			// The color comes from the first source that applies: the sprite renderer's color,
			// then a nonzero _Color in the renderer's property block, then the material's color,
			// then white. A block color that is all zeros counts as unset.
			return sprite != null ? sprite.color : color != default(Vector4) ? (Color)color : renderer.sharedMaterial != null ? renderer.sharedMaterial.color : Color.white;
		}

		// The peak and RMS of what was mixed since the last level.
		public string Level()
		{
			// Only blocks added since the previous call are measured, flattened into one run of
			// samples.
			IEnumerable<float> samples = m_Mix.Skip(m_LevelStart).SelectMany(b => b);
			float peak = 0f;
			double sum = 0;
			long count = 0;
			foreach (float sample in samples)
			{
				peak = Math.Max(peak, Math.Abs(sample));
				sum += sample * sample;
				count++;
			}
			// The mark moves even when nothing was measured, so the next call starts after every
			// block mixed so far.
			m_LevelStart = m_Mix.Count;
			// With no samples, both the peak and the RMS are 0.
			return string.Format(CultureInfo.InvariantCulture, "level peak {0:0.0000} rms {1:0.0000}", peak, count == 0 ? 0 : Math.Sqrt(sum / count));
		}

		public void WriteWav(string path)
		{
			// This count covers every float in every block, across all channels. Each one becomes
			// 2 bytes of 16-bit data.
			int sampleCount = m_Mix.Sum(b => b.Length);
			using (var writer = new BinaryWriter(File.Create(path)))
			{
				writer.Write("RIFF".ToCharArray());
				// The RIFF size is the 36 header bytes after this field plus the data bytes.
				// BinaryWriter writes it little-endian, as WAV expects.
				writer.Write(36 + sampleCount * 2);
				writer.Write("WAVEfmt ".ToCharArray());
				writer.Write(16);
				// Format 1 is integer PCM. The byte rate and block align below follow from 2 bytes
				// per sample per channel.
				writer.Write((short)1);
				writer.Write((short)Engine.kChannelCount);
				writer.Write(Engine.kSampleRate);
				writer.Write(Engine.kSampleRate * Engine.kChannelCount * 2);
				writer.Write((short)(Engine.kChannelCount * 2));
				writer.Write((short)16);
				writer.Write("data".ToCharArray());
				writer.Write(sampleCount * 2);
				foreach (float sample in m_Mix.SelectMany(b => b))
				{
					// Samples are clamped to ±1 and scaled by 32767, truncated toward zero; 0.5
					// becomes 16383.
					writer.Write((short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue));
				}
			}
		}
	}
}
