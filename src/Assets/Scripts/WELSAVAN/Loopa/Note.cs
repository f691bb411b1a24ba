/*
 * Sample data for one note id. It wraps the clip and its loop points in an AudioData and mixes
 * them into an output buffer at m_PlaybackSpeed, which starts at 1, with the given envelope. It
 * returns whatever AudioData.AddToBuffer returns.
 */
using UnityEngine;

namespace WELSAVAN.Loopa
{
	public class Note
	{
		public NoteId m_Identifier;
		public AudioData m_AudioData;
		public float m_PlaybackSpeed;

		public Note( NoteId identifier, AudioClip audioClip, LoopIndices audioClipLoopIndices )
		{
			m_Identifier = identifier;
			m_AudioData = new AudioData( audioClip, audioClipLoopIndices );
			m_PlaybackSpeed = 1f;
		}

		public float AddToBuffer( float[] outputBuffer, int bufferChannels, int outputBufferSampleRate, Envelope envelope, float noteOffset = 0f, int bufferOffset = 0 )
		{
			return m_AudioData.AddToBuffer( outputBuffer, bufferChannels, outputBufferSampleRate, m_PlaybackSpeed, envelope, noteOffset, bufferOffset );
		}
	}
}
