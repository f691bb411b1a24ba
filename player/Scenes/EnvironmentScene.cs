// What each environment scene (Sky, Flock, Dive) holds beside its own parts: its lifetime event, and the record
// toggle with the recording controller and the audio snapshots it moves between.
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Bird.Player
{
	static class EnvironmentScene
	{
		public static void Build(string environmentName)
		{
			Assets.Object<EnvironmentLifetimeEvent>(environmentName + " Lifetime").m_EnvironmentName = environmentName;

			RecordingController recording = Assets.Object<RecordingController>("Recording");
			recording.m_EnvironmentSnapshot = new AudioMixerSnapshot { name = "Environment" };
			recording.m_SilenceSnapshot = new AudioMixerSnapshot { name = "Silence", m_Volume = 0f };
			recording.m_AudioTransitionDuration = 0.5f;
			recording.m_RecordingUI = Assets.Object("Recording UI");

			Toggle toggle = Assets.Object<Toggle>("Record", recording.m_RecordingUI.transform);
			ToggleAssetSwitch assetSwitch = toggle.gameObject.AddComponent<ToggleAssetSwitch>();
			assetSwitch.m_OnContent = Assets.Object<Image>("On", toggle.transform).gameObject;
			assetSwitch.m_OffContent = Assets.Object<Image>("Off", toggle.transform).gameObject;
			toggle.onValueChanged.AddListener(isOn => recording.OnRecordingTogglePressed(toggle));
			toggle.onValueChanged.AddListener(isOn => assetSwitch.OnTogglePressed(toggle));
		}
	}
}
