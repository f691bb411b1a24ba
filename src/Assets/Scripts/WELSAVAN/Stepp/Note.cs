/*
 * Holds one sounding note (its id, its audio and a playback speed) but no playback position: the
 * caller keeps the frame offset into the audio and passes it to both methods.
 */
namespace WELSAVAN.Stepp
{
    public class Note
    {
        public NoteId m_Identifier;
        public AudioData m_AudioData;
        public float m_PlaybackSpeed;

        public Note(NoteId identifier, AudioData audioData, float playbackSpeed)
        {
            m_Identifier = identifier;
            m_AudioData = audioData;
            m_PlaybackSpeed = playbackSpeed;
        }

        public bool HasFinished(double dataOffset)
        {
            // An offset of FrameCount - 1 or more counts as finished, so with 100 frames an offset
            // of 99.0 is done and 98.5 is not.
            return dataOffset >= m_AudioData.FrameCount - 1;
        }

        public double AddToBuffer(float[] outputBuffer, int bufferChannels, int outputBufferSampleRate, double dataOffset, int bufferFrameOffset)
        {
            return m_AudioData.AddToBuffer(outputBuffer, bufferChannels, outputBufferSampleRate, m_PlaybackSpeed, dataOffset, bufferFrameOffset);
        }
    }
}
