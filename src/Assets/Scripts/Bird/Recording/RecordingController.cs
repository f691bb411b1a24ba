/*
 * Handles gameplay recording through the Everyplay plugin. The recording UI stays hidden until
 * Everyplay reports it is ready. Turning a toggle on starts recording, and turning it off fades
 * audio to silence before stopping and showing the last recording. Event handlers are added in
 * Awake and removed in OnDestroy, which also stops any recording in progress. Stop and upload
 * events are reported to Analytics, and closing the Everyplay view fades back to the environment
 * snapshot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Bird
{
	public class RecordingController : MonoBehaviour
	{
		public GameObject m_RecordingUI;

		[Header("Audio")]
		public AudioMixerSnapshot m_SilenceSnapshot;
		public AudioMixerSnapshot m_EnvironmentSnapshot;
		public float m_AudioTransitionDuration;

		void Awake()
		{
			if( !Everyplay.IsReadyForRecording() )
			{
				m_RecordingUI.SetActive( false );
			}

			Everyplay.ReadyForRecording += EveryplayReadyForRecording;
			Everyplay.RecordingStopped += EveryplayRecordingStopped;
			Everyplay.UploadDidComplete += EveryplayUploadDidComplete;
			Everyplay.WasClosed += EveryplayWasClosed;
		}

		void OnDestroy()
		{
			if( Everyplay.IsRecording() )
			{
				Everyplay.StopRecording();
			}

			Everyplay.ReadyForRecording -= EveryplayReadyForRecording;
			Everyplay.RecordingStopped -= EveryplayRecordingStopped;
			Everyplay.UploadDidComplete -= EveryplayUploadDidComplete;
			Everyplay.WasClosed -= EveryplayWasClosed;
		}

		public void OnRecordingTogglePressed( Toggle toggle )
		{
			if( toggle.isOn )
			{
				Everyplay.StartRecording();
			}
			else
			{
				StartCoroutine( StopAndPresentRecordingRoutine( toggle ) );
			}
		}

		void EveryplayReadyForRecording( bool enabled )
		{
			if( !enabled ) return;

			m_RecordingUI.SetActive( true );
		}

		void EveryplayRecordingStopped()
		{
			Analytics.PostRecordingCompleted();
		}

		void EveryplayUploadDidComplete( int videoId )
		{
			Analytics.PostRecordingShared();
		}

		void EveryplayWasClosed()
		{
			m_EnvironmentSnapshot.TransitionTo( m_AudioTransitionDuration );
		}

		/// <summary>
		/// The toggle is locked for the whole stop sequence so it cannot restart recording midway.
		/// The wait equals the snapshot transition, so recording stops only after the fade to
		/// silence has had its full duration.
		/// </summary>
		IEnumerator StopAndPresentRecordingRoutine( Toggle toggle )
		{
			toggle.interactable = false;

			m_SilenceSnapshot.TransitionTo( m_AudioTransitionDuration );

			yield return new WaitForSeconds( m_AudioTransitionDuration );

			Everyplay.StopRecording();
			Everyplay.PlayLastRecording();

			toggle.interactable = true;
		}
	}
}
