// The Flock scene (Bird.Fly): two musical grids played on a looping pad synth, a flock that follows the finger, loop
// buttons that capture and play back audio loops, the canvas with Back and the envelope buttons, and the instruction
// pointers; and the prefabs its code loads by name: the bird, the grid cell and the canvas.
using System.Collections.Generic;
using Bird.Fly;
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.Loopa;
using WELSAVAN.UI;

namespace Bird.Player
{
	/// <summary>
	/// Builds the Flock scene and registers the bird, grid cell and canvas prefabs that its code
	/// loads by name.
	/// </summary>
	static class FlockScene
	{
		/// <summary>
		/// This gives 10 cells per grid. PadSounds makes one clip per cell for each root note.
		/// </summary>
		const int kColumns = 2;
		const int kRows = 5;

		public static void Register()
		{
			Engine.RegisterScene("Flock", Build);
			Assets.Prefab("Bird - Fly", BirdPrefab);
			Assets.Prefab("MusicalGridCell - Fly", CellPrefab);
			Assets.Prefab("UIFlyCanvasController", CanvasPrefab);
		}

		static void Build()
		{
			Camera camera = Assets.MainCamera(new Vector3(0f, 0f, -10f), 5f);
			Assets.EventSystem();
			EnvironmentScene.Build("Flock");

			// A major pentatonic scale: two octaves on each grid, low on the left, high on the right.
			MusicalScale scale = Assets.Scale(2, 2, 3, 2, 3);

			FlyController controller = Assets.Object<FlyController>("Fly Controller");
			// The left grid spans viewport x 0.05 to 0.45 and the right grid x 0.55 to 0.95, both
			// y 0.2 to 0.9. The right grid starts two octaves higher, at C6.
			controller.m_LeftMusicalGrid = Grid("Left Musical Grid", controller, camera, new Rect(0.05f, 0.2f, 0.4f, 0.7f), scale, NoteIdentifier.C4);
			controller.m_RightMusicalGrid = Grid("Right Musical Grid", controller, camera, new Rect(0.55f, 0.2f, 0.4f, 0.7f), scale, NoteIdentifier.C6);

			AudioController audioController = Assets.Object<AudioController>("Audio Controller");
			audioController.m_LoopDuration = 2f;
			audioController.m_MainSynth = Assets.Object<Loopa>("Main Synth", audioController.transform);
			// Passing both roots puts both grids' notes in one bank: 2 × 10 = 20 items.
			audioController.m_MainSynth.SoundBank = PadSounds(scale, NoteIdentifier.C4, NoteIdentifier.C6);
			// These are the same values as the Pad envelope button, so the synth starts in that
			// envelope.
			audioController.m_MainSynth.EnvelopeSettings = NewEnvelope(50f, 1000f, 0.8f);
			controller.m_AudioController = audioController;

			Flock flock = Assets.Object<Flock>("Flock");
			flock.m_Target = Assets.Object("Flock Target", flock.transform).transform;
			flock.m_SpawnVariance = new Vector3(4f, 2f, 0f);
			// The flock's rect spans both grids together, x 0.05 to 0.95 and y 0.2 to 0.9.
			flock.m_ViewportRect = new Rect(0.05f, 0.2f, 0.9f, 0.7f);
			flock.m_Camera = camera;
			controller.m_Flock = flock;

			Transform loopCanvas = Assets.Object("Loop Canvas").transform;
			// The three loop buttons sit 2 apart on x along y −4, under one Loop Canvas object.
			controller.m_LoopButtons = new[]
			{
				LoopButton("Loop 1", loopCanvas, new Vector3(-2f, -4f, 0f)),
				LoopButton("Loop 2", loopCanvas, new Vector3(0f, -4f, 0f)),
				LoopButton("Loop 3", loopCanvas, new Vector3(2f, -4f, 0f))
			};

			controller.m_NavigationController = Assets.Object<UINavigationController>("UINavigationController");
			controller.m_InstructionPointers = new[]
			{
				Pointer("Left Instruction Pointer", camera, new Rect(0.15f, 0.3f, 0.2f, 0.5f), false),
				Pointer("Right Instruction Pointer", camera, new Rect(0.65f, 0.3f, 0.2f, 0.5f), true)
			};
		}

		static MusicalGrid Grid(string name, FlyController controller, Camera camera, Rect viewportRect, MusicalScale scale, NoteIdentifier rootNote)
		{
			MusicalGrid grid = Assets.Object<MusicalGrid>(name);
			grid.m_ResponderObject = controller.gameObject;
			grid.m_ViewportRect = viewportRect;
			grid.m_Camera = camera;
			// A 2 × 5 grid whose cell count is the kColumns * kRows that PadSounds covers.
			grid.m_GridData = new GridData { m_NumberOfColumns = kColumns, m_NumberOfRows = kRows };
			grid.m_Translator = grid.gameObject.AddComponent<MusicalGridTranslator>();
			grid.m_Translator.m_MusicalScale = scale;
			grid.m_Translator.m_RootNote = rootNote;
			grid.m_GridRenderer = grid.gameObject.AddComponent<MusicalGridRenderer>();
			// The renderer keeps a reference back to its grid, and its cells go under a Cells
			// child.
			grid.m_GridRenderer.m_MusicalGrid = grid;
			grid.m_GridRenderer.m_CellContainer = Assets.Object("Cells", grid.transform).transform;
			return grid;
		}

		// A looping tone for each note the grids play: a second of a sine at a whole number of hertz, so that it loops
		// without a click, one frame longer so that its last frame, the loop's end, is its first.
		static SoundBank PadSounds(MusicalScale scale, params NoteIdentifier[] rootNotes)
		{
			SoundBank soundBank = ScriptableObject.CreateInstance<SoundBank>();
			soundBank.name = "Fly Pad";
			var items = new List<SoundBankItem>();
			foreach (NoteIdentifier rootNote in rootNotes)
			{
				for (int i = 0; i < kColumns * kRows; i++)
				{
					NoteIdentifier note = scale.NoteAtIndex(i, rootNote);
					// Rounding to whole hertz makes one second hold whole cycles. Note 69 stays at
					// 440 Hz, while note 60 at about 261.63 Hz plays at 262.
					int frequency = Mathf.RoundToInt(Assets.Frequency(note));
					// There are kSampleRate + 1 frames. The extra frame lies at sin(2π ×
					// frequency) = 0, the same value as frame 0.
					var data = new float[Engine.kSampleRate + 1];
					for (int frame = 0; frame < data.Length; frame++)
					{
						data[frame] = 0.3f * Mathf.Sin(2f * Mathf.PI * frequency * frame / Engine.kSampleRate);
					}
					AudioClip clip = AudioClip.Create(note.ToString(), data.Length, 1, Engine.kSampleRate, false);
					clip.SetData(data, 0);
					// The loop runs from frame 0 to the last frame, index kSampleRate. Both frames
					// have the same value.
					items.Add(new SoundBankItem { m_NoteId = (NoteId)note, m_AudioClip = clip, m_AudioClipLoopIndices = new LoopIndices(0, clip.samples - 1) });
				}
			}
			soundBank.m_Items = items.ToArray();
			return soundBank;
		}

		static EnvelopeSettings NewEnvelope(float attackMS, float releaseMS, float sustain)
		{
			// The attack and release are in milliseconds, and the sustain is an amplitude.
			return new EnvelopeSettings { m_AttackDurationMS = attackMS, m_ReleaseDurationMS = releaseMS, m_SustainAmplitude = sustain };
		}

		// A loop button, and the loop it fills: its own synth, mirroring the main one, and the loop that captures it.
		static UILoopButton LoopButton(string name, Transform parent, Vector3 position)
		{
			UILoopButton loopButton = Assets.Object<UILoopButton>(name, parent, position);
			loopButton.m_Button = loopButton.gameObject.AddComponent<Button>();
			loopButton.m_Button.image = loopButton.gameObject.AddComponent<Image>();
			loopButton.m_Button.image.sprite = Assets.Sprite("Loop Button");
			// A click on the button calls the loop button's OnPressed.
			loopButton.m_Button.onClick.AddListener(loopButton.OnPressed);
			loopButton.m_StateTransitionData = Assets.Animation(0.25f);
			loopButton.m_CenterGlowImage = Assets.Object<Image>("Center Glow", loopButton.transform);
			loopButton.m_CenterGlowImageColor = new Color(1f, 0.9f, 0.5f);
			loopButton.m_BorderLine = Assets.Object<Image>("Border Line", loopButton.transform);
			loopButton.m_BorderLineColor = Color.white;
			loopButton.m_ProgressImage = Assets.Object<Image>("Progress", loopButton.transform);
			loopButton.m_ProgressImageColor = new Color(1f, 1f, 1f, 0.6f);
			loopButton.m_PulseAnimationTarget = loopButton.m_CenterGlowImage.transform;
			loopButton.m_PulseMaximumScale = new Vector3(1.15f, 1.15f, 1f);
			loopButton.m_PulseAnimationData = Assets.Animation(1f);

			Loopa synth = Assets.Object<Loopa>("Audio Loop", loopButton.transform);
			// This synth is told not to load its sound bank when it starts.
			synth.m_LoadSoundBankOnStart = false;
			AudioLoop loop = synth.gameObject.AddComponent<AudioLoop>();
			// The loop reads its data from, and reports to, the synth's own object.
			loop.m_DataSourceObject = synth.gameObject;
			loop.m_ResponderObject = synth.gameObject;
			AudioLoopController loopController = synth.gameObject.AddComponent<AudioLoopController>();
			// The controller takes whatever AudioSource the synth's object holds when this line
			// runs.
			loopController.m_AudioSource = synth.GetComponent<AudioSource>();
			loopController.m_Synth = synth;
			loopController.m_Loop = loop;
			loopButton.m_AudioLoopController = loopController;
			return loopButton;
		}

		static InstructionPointer Pointer(string name, Camera camera, Rect movementViewportRect, bool directionRightFirst)
		{
			InstructionPointer pointer = Assets.Object<InstructionPointer>(name);
			pointer.m_Camera = camera;
			pointer.m_MovementViewportRect = movementViewportRect;
			pointer.m_SpriteRenderer = pointer.gameObject.AddComponent<SpriteRenderer>();
			pointer.m_SpriteRenderer.sprite = Assets.Sprite("Instruction Pointer");
			pointer.m_SpriteColor = Color.white;
			pointer.m_AnimationData = Assets.Animation(2f);
			pointer.m_DirectionRightFirst = directionRightFirst;
			// The pointer starts inactive, like the one in the Dive scene.
			pointer.gameObject.SetActive(false);
			return pointer;
		}

		static Component BirdPrefab()
		{
			Fly.Bird bird = Assets.Object<Fly.Bird>("Bird - Fly");
			// The bird is drawn at 0.4 scale, and its children scale with it.
			bird.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
			bird.m_Integrator = bird.gameObject.AddComponent<Integrator>();
			bird.m_Integrator.m_MaximumVelocity = 6f;
			bird.m_MaximumSteeringMagnitude = 0.5f;
			// The squared distances stand for a visibility range of 2 units, a separation distance
			// of 0.5 and a stopping distance of about 1.41.
			bird.m_NeighborVisibilityDistanceSquared = 4f;
			bird.m_DesiredSeparationDistanceSquared = 0.25f;
			bird.m_SeparationStrength = 0.6f;
			bird.m_CohesionStrength = 0.2f;
			bird.m_AlignmentStrength = 0.05f;
			bird.m_SeekStrength = 0.5f;
			bird.m_StoppingDistanceSquared = 2f;

			SpriteRenderer body = Assets.Object<SpriteRenderer>("Body", bird.transform);
			SpriteSwapAnimation wings = body.gameObject.AddComponent<SpriteSwapAnimation>();
			wings.m_SpriteRenderer = body;
			// The body's sprite swaps between these two frames, at 0.15 s per frame with a
			// variance of 0.05, from a random starting position.
			wings.m_Sprites = new[] { Assets.Sprite("Bird Wings Up"), Assets.Sprite("Bird Wings Down") };
			wings.m_SecondsPerFrame = 0.15f;
			wings.m_SecondsPerFrameVariance = 0.05f;
			wings.m_RandomStartPosition = true;

			bird.m_GlowRenderer = Assets.Object<SpriteRenderer>("Glow", bird.transform);
			bird.m_GlowRenderer.sprite = Assets.Sprite("Bird Glow");
			bird.m_GlowColor = new Color(1f, 0.9f, 0.5f);
			bird.m_GlowAnimationData = Assets.Animation(0.2f);
			bird.m_TrailRenderer = bird.gameObject.AddComponent<TrailRenderer>();
			// Each trail lasts 0.5 s behind the bird.
			bird.m_TrailRenderer.time = 0.5f;
			return bird;
		}

		static Component CellPrefab()
		{
			MusicalGridCell cell = Assets.Object<MusicalGridCell>("MusicalGridCell - Fly");
			cell.m_SpriteRenderer = cell.gameObject.AddComponent<SpriteRenderer>();
			cell.m_SpriteRenderer.sprite = Assets.Sprite("Grid Cell");
			cell.m_GlowRenderer = Assets.Object<SpriteRenderer>("Glow", cell.transform);
			cell.m_GlowRenderer.sprite = Assets.Sprite("Grid Cell Glow");
			// A cell's alpha is 0.1 by default and 0.6 when highlighted.
			cell.m_DefaultColor = new Color(1f, 1f, 1f, 0.1f);
			cell.m_HighlightedColor = new Color(1f, 1f, 1f, 0.6f);
			cell.m_HighlightAnimationData = Assets.Animation(0.15f);
			return cell;
		}

		// The canvas the navigation controller pushes: Back, and a button for each envelope the main synth can take.
		static Component CanvasPrefab()
		{
			UIFlyCanvasController canvas = Assets.Object<UIFlyCanvasController>("UIFlyCanvasController");
			// Back sits at the top left. The envelope buttons share its height at x 4.5, 6 and
			// 7.5.
			Assets.Button("Back", canvas.transform, canvas.OnBackButtonPressed).transform.localPosition = new Vector3(-7.5f, 4.3f, 0f);
			canvas.m_EnvelopeButtons = new[]
			{
				EnvelopeButton("Pluck", canvas.transform, new Vector3(4.5f, 4.3f, 0f), 5f, 250f, 0.6f),
				EnvelopeButton("Pad", canvas.transform, new Vector3(6f, 4.3f, 0f), 50f, 1000f, 0.8f),
				EnvelopeButton("Swell", canvas.transform, new Vector3(7.5f, 4.3f, 0f), 800f, 2000f, 1f)
			};
			return canvas;
		}

		static UIEnvelopeButton EnvelopeButton(string name, Transform parent, Vector3 position, float attackMS, float releaseMS, float sustain)
		{
			UIEnvelopeButton envelopeButton = Assets.Object<UIEnvelopeButton>(name, parent, position);
			envelopeButton.m_Envelope = NewEnvelope(attackMS, releaseMS, sustain);
			envelopeButton.m_Button = envelopeButton.gameObject.AddComponent<Button>();
			envelopeButton.m_Button.image = envelopeButton.gameObject.AddComponent<Image>();
			envelopeButton.m_Button.image.sprite = Assets.Sprite(name);
			// A click on the button calls the envelope button's OnButtonPressed.
			envelopeButton.m_Button.onClick.AddListener(envelopeButton.OnButtonPressed);
			return envelopeButton;
		}
	}
}
