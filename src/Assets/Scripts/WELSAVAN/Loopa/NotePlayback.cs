/*
 * Per-voice state for one sounding note: its id, a playback position reset to 0 by Init, and an
 * envelope. NoteOn sets the envelope to attack and NoteOff sets it to release. Setting HasFinished
 * ignores the value given and forces the envelope off.
 */
using UnityEngine;

namespace WELSAVAN.Loopa {
public class NotePlayback
{
	public NoteId m_NoteId;
	public float m_CurrentPosition;
	public Envelope m_Envelope = new Envelope();

	public float Amplitude { get { return m_Envelope.Amplitude; } }
	public bool HasFinished
	{
		get { return m_Envelope.IsOff; }
		set { m_Envelope.Stage = EnvelopeStage.Off; }
	}

	public void Init( NoteId noteId, EnvelopeSettings envelopeSettings )
	{
		m_NoteId = noteId;
		m_CurrentPosition = 0f;
		m_Envelope.Init( envelopeSettings );
	}

	public void NoteOn()
	{
		m_Envelope.Stage = EnvelopeStage.Attack;
	}

	public void NoteOff()
	{
		m_Envelope.Stage = EnvelopeStage.Release;
	}
}
} // namespace WELSAVAN.Loopa
