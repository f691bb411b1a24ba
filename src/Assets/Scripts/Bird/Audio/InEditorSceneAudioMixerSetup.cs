using UnityEngine;
using UnityEngine.Audio;

namespace Bird
{
	public class InEditorSceneAudioMixerSetup : MonoBehaviour
	{
		public AudioMixerSnapshot m_Snapshot;

		void Start()
		{
			#if UNITY_EDITOR
			if( Application.isPlaying || m_Snapshot == null ) return;

			m_Snapshot.TransitionTo( 0f );
			#endif
		}
	}
}
