// The Menu scene: the environment selection cube, the skybox, the ambient loops and sound effects, and the three
// buttons wired to the menu controller.
using Bird.Menu;
using UnityEngine;

namespace Bird.Player
{
	static class MenuScene
	{
		public static void Register()
		{
			Engine.RegisterScene("Menu", Build);
			// Each language gets a "Title@" resource key, and each closure captures its own path
			// string, so each registration loads its own sprite.
			foreach (string language in new[] { "en", "zh-Hans", "jp" })
			{
				string path = "Title@" + language;
				Engine.RegisterResource(path, () => Assets.Sprite(path));
			}
		}

		static void Build()
		{
			Camera camera = Assets.MainCamera(new Vector3(0f, 0f, -10f), 5f);
			// The sizing component is told the camera should span 16 world units of width.
			OrthographicCameraSizing sizing = camera.gameObject.AddComponent<OrthographicCameraSizing>();
			sizing.m_Camera = camera;
			sizing.m_WorldUnitWidth = 16f;
			Assets.EventSystem();

			EnvironmentSelectionCube cube = Assets.Object<EnvironmentSelectionCube>("Environment Selection Cube");
			MeshRenderer cubeRenderer = Assets.Object<MeshRenderer>("Cube", cube.transform);
			cubeRenderer.sharedMaterial = Assets.Material("Cube");
			// The mesh sits on a child, so only that child turns: 90 degrees about Y per index
			// means indices 0 to 3 make one full turn.
			cube.m_RotationTransform = cubeRenderer.transform;
			cube.m_RotationAxis = Vector3.up;
			cube.m_RotationDegreesPerIndex = 90f;
			cube.m_TransitionData = Assets.Animation(0.5f);
			// The label floats 1.5 units above the cube; its SpriteRenderer gets no sprite here.
			Assets.Object<Billboard>("Label", cube.transform, new Vector3(0f, 1.5f, 0f)).gameObject.AddComponent<SpriteRenderer>();

			Transform decorations = Assets.Object("Decorations").transform;
			// The cloud is nested: the parent drifts right at speed 0.1 while the child bobs with
			// amplitude 0.2 and a phase offset of up to 2π, so the two motions add together.
			Move drift = Assets.Object<Move>("Cloud Drift", decorations, new Vector3(-6f, 3f, 2f));
			drift.m_Direction = Vector3.right;
			drift.m_Speed = 0.1f;
			Bob cloud = Assets.Object<Bob>("Cloud", drift.transform);
			cloud.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Sprite("Cloud");
			cloud.m_Amplitude = 0.2f;
			cloud.m_OffsetRadiansMax = 2f * Mathf.PI;
			// The sun spins about the Z axis at speed 10 with a variance of 2, starting from an
			// initial rotation within a 360-degree range.
			Rotate sun = Assets.Object<Rotate>("Sun", decorations, new Vector3(6f, 3f, 2f));
			sun.gameObject.AddComponent<SpriteRenderer>().sprite = Assets.Sprite("Sun");
			sun.m_Direction = Vector3.forward;
			sun.m_Speed = 10f;
			sun.m_SpeedVariance = 2f;
			sun.m_InitialRotationRange = 360f;

			MenuSkyboxTransition skybox = Assets.Object<MenuSkyboxTransition>("Skybox");
			skybox.m_SkyboxMaterial = Assets.Material("Skybox");
			skybox.m_SkyboxMaterial.SetFloat("_Offset", 0.05f);
			// The sky dome the skybox material is drawn on.
			skybox.gameObject.AddComponent<MeshRenderer>().sharedMaterial = skybox.m_SkyboxMaterial;
			skybox.m_TransitionData = Assets.Animation(0.5f);

			AudioController audioController = Assets.Object<AudioController>("Audio");
			// The chords are three tones at volume 0.4 and the melody is two higher tones at 0.3,
			// both built by AmbientLoop below.
			audioController.m_AmbientChords = AmbientLoop("Ambient Chords", audioController.transform, 0.4f, 130.81f, 164.81f, 196f);
			audioController.m_AmbientMelody = AmbientLoop("Ambient Melody", audioController.transform, 0.3f, 523.25f, 659.25f);
			MenuSoundEffects soundEffects = Assets.Object<MenuSoundEffects>("Sound Effects", audioController.transform);
			soundEffects.m_AudioSource = soundEffects.gameObject.AddComponent<AudioSource>();
			// With playOnAwake off, the effects source stays silent until a clip is played on it.
			soundEffects.m_AudioSource.playOnAwake = false;
			// There are four short clips for environment changes and one longer clip, of 0.6, for
			// selecting.
			soundEffects.m_ChangedEnvironmentAudioClips = new[]
			{
				Assets.Tone(NoteIdentifier.C5, 0.3f), Assets.Tone(NoteIdentifier.E5, 0.3f),
				Assets.Tone(NoteIdentifier.D5, 0.3f), Assets.Tone(NoteIdentifier.G5, 0.3f)
			};
			soundEffects.m_SelectEnvironmentAudioClip = Assets.Tone(NoteIdentifier.C6, 0.6f);
			audioController.m_MenuSoundEffects = soundEffects;

			// The controller gets the cube, skybox and audio, and the three buttons below call its
			// Previous, Next and Select handlers.
			MenuController controller = Assets.Object<MenuController>("Menu");
			controller.m_SelectionCube = cube;
			controller.m_SkyboxTransition = skybox;
			controller.m_AudioController = audioController;

			Transform canvas = Assets.Object("Canvas").transform;
			LocalizedImage title = Assets.Object<LocalizedImage>("Title", canvas);
			title.m_Image = title.gameObject.AddComponent<UnityEngine.UI.Image>();
			title.m_SpriteName = "Title";
			ScalingButton("Previous", canvas, controller.OnPreviousPressed);
			ScalingButton("Next", canvas, controller.OnNextPressed);
			// The Select button returned by ScalingButton becomes the parent of a Glow child whose
			// scale bounces between 1 and 1.1.
			ScaleBounce bounce = Assets.Object<ScaleBounce>("Glow", ScalingButton("Select", canvas, controller.OnSelectPressed).transform);
			bounce.m_MinimumScale = Vector3.one;
			bounce.m_MaximumScale = Vector3.one * 1.1f;
			bounce.m_AnimationData = Assets.Animation(1f);
		}

		/// <summary>
		/// Wraps Assets.Button and adds a UIScalingSelectable that animates the button's own
		/// transform between scale 1 and 1.1 when it is selected, using animation data of 0.1.
		/// </summary>
		static UnityEngine.UI.Button ScalingButton(string name, Transform canvas, UnityEngine.Events.UnityAction onClick)
		{
			UnityEngine.UI.Button button = Assets.Button(name, canvas, onClick);
			UIScalingSelectable scaling = button.gameObject.AddComponent<UIScalingSelectable>();
			scaling.m_ScaleAnimationData = Assets.Animation(0.1f);
			scaling.m_DefaultScale = Vector3.one;
			scaling.m_SelectedScale = Vector3.one * 1.1f;
			scaling.m_ScaleTransform = button.transform;
			return button;
		}

		/// <summary>
		/// Builds one clip from the given frequencies and gives the loop two child sources, A and
		/// B, to cross-fade between; both have playOnAwake off so nothing sounds until the loop
		/// starts them.
		/// </summary>
		static AmbientCrossFadeLoop AmbientLoop(string name, Transform parent, float volume, params float[] frequencies)
		{
			AmbientCrossFadeLoop loop = Assets.Object<AmbientCrossFadeLoop>(name, parent);
			loop.m_AudioClip = Assets.Tone(name, 6f, 0.5f, frequencies);
			loop.m_Volume = volume;
			loop.m_LoopDuration = 4f;
			loop.m_AudioSourceA = Assets.Object<AudioSource>("A", loop.transform);
			loop.m_AudioSourceB = Assets.Object<AudioSource>("B", loop.transform);
			loop.m_AudioSourceA.playOnAwake = false;
			loop.m_AudioSourceB.playOnAwake = false;
			return loop;
		}
	}
}
