/*
 * Serializable note-to-clip entries plus a ScriptableObject bank that loads their audio and then
 * builds a NoteId-to-Note lookup. Load runs a coroutine on the given MonoBehaviour that loads each
 * clip in turn, then fills the dictionary before the caller's completion runs. IsLoaded is true
 * only while the dictionary holds at least one note, and Unload unloads the clips and empties it.
 * LoadSoundBanks chains several banks through completions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WELSAVAN.Loopa {

[Serializable]
public class SoundBankItem
{
	public NoteId m_NoteId;
	public AudioClip m_AudioClip;
	/// <summary>
	/// Loop start and end inside the clip, (0, 0) unless set.
	/// </summary>
	public LoopIndices m_AudioClipLoopIndices = new LoopIndices(0, 0);
}
	/// <summary>
	/// Represents all the audio samples that a Loopa can pick from to generate sound.
	/// Contains at least one sound bank item.
	/// </summary>
	public class SoundBank : ScriptableObject
	{
		public SoundBankItem[] m_Items;

		Dictionary<NoteId, Note> m_Bank;
		public bool IsLoaded { get { return m_Bank != null && m_Bank.Count > 0; } }

		public void Load( MonoBehaviour loader, Action completion = null )
		{
			// A multicast delegate runs in the order its parts were added, so the bank is filled
			// before the caller's completion. Adding a null completion changes nothing.
			Action loadCompleted = delegate { CopyLoadedItemsIntoBank(); };
			loadCompleted += completion;

			loader.StartCoroutine( LoadRoutine( loadCompleted ) );
		}

		IEnumerator LoadRoutine( Action completion )
		{
			if( m_Items == null || m_Items.Length == 0 )
			{
				// Logging does not end the routine; the completion still runs below.
				Debug.LogError( "Cannot load sound bank. Sound bank has no items.");
			}
			else
			{
				foreach( var item in m_Items )
				{
					var audioClip = item.m_AudioClip;

					audioClip.LoadAudioData();

					// Clips load one after another. A clip that is no longer Loading skips the
					// wait, and a failed clip is only logged, so it is still copied into the bank.
					while( audioClip.loadState == AudioDataLoadState.Loading )
					{
						yield return null;
					}

					if( audioClip.loadState == AudioDataLoadState.Failed )
					{
						Debug.LogError( "Failed to load audio clip for note " + item.m_NoteId );
					}
				}
			}

			if( completion != null )
			{
				completion();
			}
		}

		public void Unload()
		{
			if( !IsLoaded )
			{
				Debug.LogError( "Cannot unload sound bank. Sound bank is not loaded." );
				return;
			}

			foreach( var item in m_Items )
			{
				AudioClip audioClip = item.m_AudioClip;
				audioClip.UnloadAudioData();
			}

			m_Bank.Clear();
		}

		void CopyLoadedItemsIntoBank()
		{
			m_Bank = new Dictionary<NoteId, Note>();

			foreach( var item in m_Items )
			{
				var note = new Note( item.m_NoteId, item.m_AudioClip, item.m_AudioClipLoopIndices );
				// For duplicate ids the first item wins and later ones are logged and skipped.
				if ( !m_Bank.ContainsKey( note.m_Identifier ) )
				{
					m_Bank.Add( note.m_Identifier, note );
				}
				else
				{
					Debug.LogError( string.Format( "Soundbank cannot have multiple items with the same NoteId ({0}). Skipped this item.", note.m_Identifier ) );
				}
			}
		}

		public static void LoadSoundBanks( MonoBehaviour loader, Action completion = null, params SoundBank[] soundbanks )
		{
			// Each completion removes the bank just loaded and recurses with the rest, so banks
			// load one at a time and completion runs once after the last. With no banks it runs
			// immediately.
			var unloadedSoundBanks = new List<SoundBank>( soundbanks );
			if( unloadedSoundBanks.Count > 0 )
			{
				var first = unloadedSoundBanks[ 0 ];
				first.Load( loader, delegate
				{
					unloadedSoundBanks.RemoveAt( 0 );
					LoadSoundBanks( loader, completion, unloadedSoundBanks.ToArray() );
				});
			}
			else if( completion != null )
			{
				completion();
			}
		}

		public bool TryGetNote( NoteId noteId, out Note note )
		{
			// m_Bank is created only when a load completes, so this needs Load to have finished.
			return m_Bank.TryGetValue( noteId, out note );
		}
	}
}
