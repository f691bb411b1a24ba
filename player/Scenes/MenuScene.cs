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
		}

		static void Build()
		{
			Assets.MainCamera(new Vector3(0f, 0f, -10f), 5f);
			Assets.EventSystem();

			EnvironmentSelectionCube cube = Assets.Object<EnvironmentSelectionCube>("Environment Selection Cube");
			MeshRenderer cubeRenderer = Assets.Object<MeshRenderer>("Cube", cube.transform);
			cubeRenderer.sharedMaterial = Assets.Material("Cube");
			cube.m_RotationTransform = cubeRenderer.transform;
			cube.m_RotationAxis = Vector3.up;
			cube.m_RotationDegreesPerIndex = 90f;
			cube.m_TransitionData = Assets.Animation(0.5f);

			MenuSkyboxTransition skybox = Assets.Object<MenuSkyboxTransition>("Skybox");
			skybox.m_SkyboxMaterial = Assets.Material("Skybox");
			skybox.m_SkyboxMaterial.SetFloat("_Offset", 0.05f);
			skybox.m_TransitionData = Assets.Animation(0.5f);

			AudioController audioController = Assets.Object<AudioController>("Audio");
			audioController.m_AmbientChords = AmbientLoop("Ambient Chords", audioController.transform, 0.4f, 130.81f, 164.81f, 196f);
			audioController.m_AmbientMelody = AmbientLoop("Ambient Melody", audioController.transform, 0.3f, 523.25f, 659.25f);
			MenuSoundEffects soundEffects = Assets.Object<MenuSoundEffects>("Sound Effects", audioController.transform);
			soundEffects.m_AudioSource = soundEffects.gameObject.AddComponent<AudioSource>();
			soundEffects.m_AudioSource.playOnAwake = false;
			soundEffects.m_ChangedEnvironmentAudioClips = new[]
			{
				Assets.Tone(NoteIdentifier.C5, 0.3f), Assets.Tone(NoteIdentifier.E5, 0.3f),
				Assets.Tone(NoteIdentifier.D5, 0.3f), Assets.Tone(NoteIdentifier.G5, 0.3f)
			};
			soundEffects.m_SelectEnvironmentAudioClip = Assets.Tone(NoteIdentifier.C6, 0.6f);
			audioController.m_MenuSoundEffects = soundEffects;

			MenuController controller = Assets.Object<MenuController>("Menu");
			controller.m_SelectionCube = cube;
			controller.m_SkyboxTransition = skybox;
			controller.m_AudioController = audioController;

			Transform canvas = Assets.Object("Canvas").transform;
			Assets.Button("Previous", canvas, controller.OnPreviousPressed);
			Assets.Button("Next", canvas, controller.OnNextPressed);
			Assets.Button("Select", canvas, controller.OnSelectPressed);
		}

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
