// The Sky scene: the draw controller and its birds, the path drawer, the audio controller (a shared metronome, a sound
// bank of placeholder tones, the beat denominators), the navigation controller that pushes the draw canvas, the
// instruction pointer, and the prefabs the code loads by name.
using System.Collections.Generic;
using System.Linq;
using Bird.Draw;
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.Stepp;
using WELSAVAN.UI;
using WELSAVAN.Utilities;
using AudioController = Bird.Draw.AudioController;
using DrawBird = Bird.Draw.Bird;

namespace Bird.Player
{
	static class SkyScene
	{
		const int kBirdCount = 3;
		const NoteIdentifier kRootNote = NoteIdentifier.C3;

		// Assets the prefabs and the scene share: the bird prefab's default scale is the first.
		static MusicalScale[] s_Scales;

		public static void Register()
		{
			Engine.RegisterScene("Sky", Build);
			s_Scales = new[] { Scale("Major Pentatonic", 2, 2, 3, 2, 3), Scale("Minor Pentatonic", 3, 2, 2, 3, 2), Scale("Major", 2, 2, 1, 2, 2, 2, 1) };
			Assets.Prefab("Bird - Draw", BirdPrefab);
			Assets.Prefab("Path Line - Draw", PathLinePrefab);
			Assets.Prefab("Path Segment Boundary - Draw", PathSegmentBoundaryPrefab);
			Assets.Prefab("UI Select Bird Toggle - Draw", SelectBirdTogglePrefab);
			Assets.Prefab("UIDrawCanvasController", DrawCanvasPrefab);
		}

		// The camera shows 427 x 240 units; a path segment of 32 units is 96 pixels.
		static void Build()
		{
			Camera camera = Assets.MainCamera(new Vector3(0f, 0f, -10f), 120f);
			Assets.EventSystem();
			EnvironmentScene.Build("Sky");
			UINavigationController navigationController = Assets.Object<UINavigationController>("Canvas");

			AudioController audioController = Assets.Object<AudioController>("Audio");
			audioController.m_Metronome.BeatsPerMinute = 480;
			audioController.m_SoundBank = SoundBank();
			audioController.m_BeatDenominators = new[] { 1, 2, 4, 8 }
				.Select(beats => new AudioController.BeatDenominator { m_BeatsPerStep = beats, m_Icon = Assets.Sprite("Beats " + beats) }).ToArray();

			// Drawing happens above the toggles and settings bar at the bottom of the screen.
			PathDrawer pathDrawer = Assets.Object<PathDrawer>("Path Drawer");
			pathDrawer.m_Camera = camera;
			pathDrawer.m_ViewportRect = new Rect(0.05f, 0.2f, 0.9f, 0.75f);
			pathDrawer.m_PathSegmentDistance = 32f;
			pathDrawer.m_PathZOffset = 10f;
			pathDrawer.m_MaximumLength = 16;

			InstructionPointer instructionPointer = Assets.Object<InstructionPointer>("Instruction Pointer", null, new Vector3(0f, 18f, 0f));
			instructionPointer.m_Camera = camera;
			instructionPointer.m_SpriteRenderer = Sprite("Pointer", instructionPointer.transform);
			instructionPointer.m_SpriteColor = Color.white;
			instructionPointer.m_SpiralAmplitude = 48f;
			instructionPointer.m_SpiralRevolutions = 2f;
			instructionPointer.m_AnimationData = Assets.Animation(3f);
			instructionPointer.gameObject.SetActive(false);

			DrawController controller = Assets.Object<DrawController>("Draw");
			controller.m_BirdCount = kBirdCount;
			controller.m_DefaultBirdIndex = 0;
			controller.m_PathDrawer = pathDrawer;
			controller.m_AudioController = audioController;
			controller.m_BirdAmplitudes = new[] { 0.8f, 0.7f, 0.6f };
			controller.m_MusicalScales = s_Scales;
			controller.m_NavigationController = navigationController;
			controller.m_InstructionPointer = instructionPointer;
			pathDrawer.m_ResponderObject = controller.gameObject;
		}

		static MusicalScale Scale(string name, params int[] intervals)
		{
			MusicalScale scale = Assets.Scale(intervals);
			scale.name = name;
			return scale;
		}

		// A tone for each note a bird's path can give: an index from 0 to the scale's length (a path drawn straight up) in
		// each scale, from each bird's root (an octave apart).
		static SoundBank SoundBank()
		{
			var notes = new SortedSet<NoteIdentifier>();
			foreach (MusicalScale scale in s_Scales)
			{
				for (int octave = 0; octave < kBirdCount; octave++)
				{
					for (int index = 0; index <= scale.Length; index++)
					{
						notes.Add(scale.NoteAtIndex(index, kRootNote + octave * 12));
					}
				}
			}
			return Assets.SoundBank("Sky", 0.6f, notes.ToArray());
		}

		// The bird flies its body along the path; its model (hidden until it plays) turns and shrinks at the path's end.
		static Component BirdPrefab()
		{
			DrawBird bird = Assets.Object<DrawBird>("Bird - Draw");
			bird.m_StepSequencer = bird.gameObject.AddComponent<StepSequencer>();
			bird.m_MusicalSequenceGenerator = bird.gameObject.AddComponent<MusicalSequenceGenerator>();
			bird.m_MusicalSequenceGenerator.m_MusicalScale = s_Scales[0];
			bird.m_MusicalSequenceGenerator.m_RootNote = kRootNote;
			bird.m_PathRenderer = PathRenderer("Path", bird.transform, 1f);
			bird.m_PathSegmentRenderer = PathRenderer("Path Segment", bird.transform, 0.5f);

			Transform body = Assets.Object("Body", bird.transform).transform;
			bird.m_ModelContainer = Assets.Object("Model", body);
			bird.m_ScaleTransform = Assets.Object("Size", bird.m_ModelContainer.transform).transform;
			bird.m_ScaleTransform.localScale = Vector3.one * 8f;
			bird.m_BirdModelRenderer = Assets.Object<MeshRenderer>("Bird", bird.m_ScaleTransform);
			bird.m_BirdModelRenderer.sharedMaterial = Assets.Material("Bird");
			bird.m_BirdSelectedColor = Color.white;
			bird.m_BirdDeselectedColor = new Color(0.6f, 0.6f, 0.7f, 1f);
			bird.m_TrailRenderer = Assets.Object<TrailRenderer>("Trail", bird.m_ModelContainer.transform);
			bird.m_TrailRenderer.sharedMaterial = Assets.Material("Trail");
			bird.m_TrailSelectedColor = new Color(1f, 1f, 1f, 0.6f);
			bird.m_TrailDeselectedColor = new Color(1f, 1f, 1f, 0.2f);
			bird.m_SelectionAnimationData = Assets.Animation(0.3f);
			bird.m_PathJumpAnimationData = Assets.Animation(0.3f);
			bird.m_PathEndScaleCurve = new AnimationCurve(new Keyframe(0.6f, 0f), new Keyframe(1f, 1f));

			bird.m_PathFollower = bird.gameObject.AddComponent<PathFollower>();
			bird.m_PathFollower.m_TargetTransform = body;
			bird.m_PathFollower.m_TargetRotationTransform = bird.m_ModelContainer.transform;
			bird.m_PathFollower.m_RotationLookAheadTime = 0.1f;
			return bird;
		}

		static PathRenderer PathRenderer(string name, Transform parent, float alpha)
		{
			PathRenderer pathRenderer = Assets.Object<PathRenderer>(name, parent);
			pathRenderer.m_LinePadding = 4f;
			pathRenderer.m_SelectedColor = new Color(1f, 1f, 1f, alpha);
			pathRenderer.m_DeselectedColor = new Color(1f, 1f, 1f, alpha * 0.3f);
			return pathRenderer;
		}

		// A straight line over the curve, a note icon at its start and an end mark shown on the path's last line.
		static Component PathLinePrefab()
		{
			PathLine pathLine = Assets.Object<PathLine>("Path Line - Draw");
			pathLine.m_LineRenderer = pathLine.gameObject.AddComponent<LineRenderer>();
			pathLine.m_LineRenderer.sharedMaterial = Assets.Material("Path Line");
			pathLine.m_Resolution = 16;
			pathLine.m_AssetTransform = Assets.Object("Note", pathLine.transform).transform;
			pathLine.m_AssetRenderer = Sprite("Note Icon", pathLine.m_AssetTransform);
			pathLine.m_NoteAnimationTransform = pathLine.m_AssetRenderer.transform;
			pathLine.m_NoteAnimationDefaultScale = Vector3.one * 6f;
			pathLine.m_NoteAnimationMaximumScale = Vector3.one * 10f;
			pathLine.m_NoteAnimationTransform.localScale = pathLine.m_NoteAnimationDefaultScale;
			pathLine.m_NoteAnimationData = Assets.Animation(0.4f);
			pathLine.m_DestroyAnimationData = Assets.Animation(0.3f);
			pathLine.m_DestroyScale = Vector3.zero;
			pathLine.m_PathEnd = Sprite("Path End", pathLine.transform);
			pathLine.m_PathEnd.enabled = false;
			pathLine.m_PathEndAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			pathLine.m_PathEndMaximumScale = Vector3.one * 1.5f;
			return pathLine;
		}

		// A circle of the segment's reach around the point a segment starts from; it grows in, and out as it goes.
		static Component PathSegmentBoundaryPrefab()
		{
			PathSegmentBoundary boundary = Assets.Object<PathSegmentBoundary>("Path Segment Boundary - Draw");
			boundary.m_ScaleTransform = Assets.Object("Size", boundary.transform).transform;
			boundary.m_Sprite = Sprite("Boundary", boundary.m_ScaleTransform);
			Color visible = new Color(1f, 1f, 1f, 0.2f);
			boundary.m_Colors = new[] { visible.ColorWithAlpha(0f), visible, visible.ColorWithAlpha(0f) };
			boundary.m_Scales = new[] { Vector3.one * 0.8f, Vector3.one, Vector3.one * 1.2f };
			boundary.m_AnimationData = Assets.Animation(0.2f);
			return boundary;
		}

		static Component SelectBirdTogglePrefab()
		{
			UISelectBirdToggle toggle = Assets.Object<UISelectBirdToggle>("UI Select Bird Toggle - Draw");
			toggle.m_Toggle = toggle.gameObject.AddComponent<Toggle>();
			toggle.m_Icon = Image("Icon", toggle.transform);
			toggle.m_Toggle.targetGraphic = toggle.m_Icon;
			toggle.m_SelectedColor = Color.white;
			toggle.m_DeselectedColor = new Color(1f, 1f, 1f, 0.4f);
			// The toggle starts off, its icon deselected: Create turns on only the selected bird's toggle, which colours it.
			toggle.m_Icon.color = toggle.m_DeselectedColor;
			toggle.m_HasPathIcon = Image("Has Path", toggle.transform);
			toggle.m_HasPathIconColor = Color.white;
			toggle.m_AnimationData = Assets.Animation(0.2f);
			toggle.m_StepIndicator = Assets.Object<UIToggleStepIndicator>("Step Indicator", toggle.transform);
			toggle.m_StepIndicator.m_Image = toggle.m_StepIndicator.gameObject.AddComponent<Image>();
			toggle.m_StepIndicator.m_Image.color = Color.clear;
			toggle.m_StepIndicator.m_AnimationData = Assets.Animation(0.3f);
			toggle.m_StepIndicator.m_FromScale = Vector3.one;
			toggle.m_StepIndicator.m_ToScale = Vector3.one * 1.6f;
			toggle.m_StepIndicator.m_VisibleColor = Color.white;
			toggle.m_Toggle.onValueChanged.AddVoidPersistentListener(toggle.OnToggleValueChanged);
			return toggle;
		}

		// The bird toggles (made by the controller) and the settings bar along the bottom; Back at the top.
		static Component DrawCanvasPrefab()
		{
			UIDrawCanvasController canvas = Assets.Object<UIDrawCanvasController>("UIDrawCanvasController");
			canvas.m_SelectBirdToggleGroup = Assets.Object<ToggleGroup>("Birds", canvas.transform, new Vector3(-400f, -320f, 0f));
			UIBirdSettingsBar settingsBar = Assets.Object<UIBirdSettingsBar>("Settings", canvas.transform, new Vector3(400f, -320f, 0f));
			settingsBar.m_PlaybackButton = Assets.Button("Playback", settingsBar.transform, canvas.OnPlaybackButtonPressed);
			settingsBar.m_PlaybackButtonIcons = new[] { Assets.Sprite("Play"), Assets.Sprite("Stop") };
			settingsBar.m_BeatDivisionButton = Assets.Button("BeatDivision", settingsBar.transform, canvas.OnBeatDivisionButtonPressed);
			settingsBar.m_MusicalScaleButton = Assets.Button("Scale", settingsBar.transform, canvas.OnMusicalScaleButtonPressed);
			UIButtonIconSwitcher scaleIcon = settingsBar.m_MusicalScaleButton.gameObject.AddComponent<UIButtonIconSwitcher>();
			scaleIcon.m_Button = settingsBar.m_MusicalScaleButton;
			scaleIcon.m_Icon = Image("Scale Icon", scaleIcon.transform);
			scaleIcon.m_Icons = s_Scales.Select(scale => Assets.Sprite(scale.name)).ToArray();
			scaleIcon.m_Button.onClick.AddListener(scaleIcon.OnButtonPressed);
			canvas.m_BirdSettingsBar = settingsBar;
			Assets.Button("Back", canvas.transform, canvas.OnBackButtonPressed).transform.localPosition = new Vector3(-600f, 320f, 0f);
			return canvas;
		}

		static SpriteRenderer Sprite(string name, Transform parent)
		{
			SpriteRenderer spriteRenderer = Assets.Object<SpriteRenderer>(name, parent);
			spriteRenderer.sprite = Assets.Sprite(name);
			return spriteRenderer;
		}

		static Image Image(string name, Transform parent)
		{
			Image image = Assets.Object<Image>(name, parent);
			image.sprite = Assets.Sprite(name);
			return image;
		}
	}
}
