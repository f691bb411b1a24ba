/*
 * Owns an Instrument and a required AudioSource. It forwards note on/off calls to the instrument
 * and lets it render into the audio buffer from OnAudioFilterRead, which Unity calls on the audio
 * thread. Awake caches the output sample rate, initialises the instrument and starts the
 * AudioSource so the filter callback runs, and Start may begin loading the sound bank. Note calls
 * log an error and do nothing until a bank is set and loaded. They are also ignored while
 * m_ControlEnabled is false, unless NoteOffAll is forced.
 */
using UnityEngine;
using System;

namespace WELSAVAN.Loopa
{
	/// <summary>
	/// A polyphonic sample player, using looping SoundBanks to simulate a pad instrument.
	/// </summary>
	[RequireComponent( typeof(AudioSource) )]
	public class Loopa : MonoBehaviour
	{
		private AudioSource m_AudioSource;
		/// <summary>
		/// Read once in Init and passed to every render call.
		/// </summary>
		private int m_OutputSampleRate;
		[SerializeField]
		private Instrument m_Instrument = new Instrument();

		public bool m_LoadSoundBankOnStart = true;
		public bool m_ControlEnabled = true;

		public int ActiveNoteCount { get { return m_Instrument.ActiveNoteCount; } }
		
		public SoundBank SoundBank
		{
			get
			{
				return m_Instrument.m_SoundBank;
			}
			set
			{
				var soundBank = value;
				// Assigning the same bank (both null, or Equals) returns early. Assigning only
				// stores the bank and does not load it, so it must be loaded before notes play.
				if( m_Instrument.m_SoundBank == null && soundBank == null || m_Instrument.m_SoundBank != null && m_Instrument.m_SoundBank.Equals( soundBank ) ) return;

				m_Instrument.m_SoundBank = soundBank;
			}
		}
		
		public AudioSource AudioSource { get { return m_AudioSource; } }

		public EnvelopeSettings EnvelopeSettings
		{
			set
			{
				m_Instrument.m_EnvelopeSettings = value;
			}

			get
			{
				return m_Instrument.m_EnvelopeSettings;
			}
		}

		void Awake()
		{
			Init();
		}

		void Start()
		{
			if( m_LoadSoundBankOnStart )
			{
				// The load coroutine runs on this component. The empty delegate is only the caller
				// completion, because Load fills the note lookup itself.
				SoundBank.Load( this, delegate {} );
			}
		}

		void Init()
		{
			m_OutputSampleRate = AudioSettings.outputSampleRate;

			m_Instrument.Init();

			m_AudioSource = GetComponent<AudioSource>();
			m_AudioSource.Play();
		}

		public void NoteOn( NoteId noteId )
		{
			if( !AssertReadyToPlay() ) return;
			if( !m_ControlEnabled ) return;

			m_Instrument.NoteOn( noteId );
		}

		public void NoteOff( NoteId noteId )
		{
			if( !AssertReadyToPlay() ) return;
			if( !m_ControlEnabled ) return;

			m_Instrument.NoteOff( noteId );
		}

		public void NoteOffAll( bool force = false )
		{
			if( !AssertReadyToPlay() ) return;
			// force lets NoteOffAll silence notes while control is disabled, but a missing or
			// unloaded bank still blocks it.
			if( !force && !m_ControlEnabled ) return;

			m_Instrument.NoteOffAll();
		}
		
		bool AssertReadyToPlay()
		{
			if( SoundBank == null )
			{
				Debug.LogError( "Cannot play Loopa. The sound bank is not set. Configure it in the inspector or set it via the SoundBank property." );
				return false;
			}

			if( !SoundBank.IsLoaded )
			{
				Debug.LogError( "Cannot play Loopa. The sound bank has not been loaded." );
				return false;
			}

			return true;
		}

		void OnAudioFilterRead( float[] bufferData, int bufferChannelCount )
		{
			// Rendering happens on the audio thread, using the rate cached in Init.
			m_Instrument.au_Render( bufferData, bufferChannelCount, m_OutputSampleRate );
		}
	}
}
