// Stand-in for the Unity engine (UnityEngine): audio clips, sources and settings. The engine mixes at 48000 Hz in stereo.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class AudioSettings
	{
		public static int outputSampleRate
		{
			get { return Engine.kSampleRate; }
		}

		public static double dspTime
		{
			get { return (double)Engine.s_RenderedFrames / Engine.kSampleRate; }
		}
	}

	public enum AudioDataLoadState
	{
		Unloaded,
		Loading,
		Loaded,
		Failed
	}

	public sealed class AudioClip : Object
	{
		float[] m_Data;
		int m_Channels;
		int m_Frequency;
		AudioDataLoadState m_LoadState = AudioDataLoadState.Unloaded;

		AudioClip()
		{
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_Data = new float[lengthSamples * channels], m_Channels = channels, m_Frequency = frequency };
		}

		public int samples
		{
			get { return m_Data.Length / m_Channels; }
		}

		public int channels
		{
			get { return m_Channels; }
		}

		public int frequency
		{
			get { return m_Frequency; }
		}

		public float length
		{
			get { return samples / (float)m_Frequency; }
		}

		public AudioDataLoadState loadState
		{
			get { return m_LoadState; }
		}

		// Loads in the background: the data is there from the next frame.
		public bool LoadAudioData()
		{
			if (m_LoadState != AudioDataLoadState.Loaded)
			{
				m_LoadState = AudioDataLoadState.Loading;
				Engine.s_LoadingClips.Add(this);
			}
			return true;
		}

		internal void FinishLoading()
		{
			if (m_LoadState == AudioDataLoadState.Loading)
			{
				m_LoadState = AudioDataLoadState.Loaded;
			}
		}

		public bool UnloadAudioData()
		{
			m_LoadState = AudioDataLoadState.Unloaded;
			return true;
		}

		public bool SetData(float[] data, int offsetSamples)
		{
			Array.Copy(data, 0, m_Data, offsetSamples * m_Channels, Math.Min(data.Length, m_Data.Length - offsetSamples * m_Channels));
			return true;
		}

		public bool GetData(float[] data, int offsetSamples)
		{
			// A read that runs past the end of the clip stops at the end here; Unity wraps around
			// and reads the rest from the start of the clip.
			Array.Copy(m_Data, offsetSamples * m_Channels, data, 0, Math.Min(data.Length, m_Data.Length - offsetSamples * m_Channels));
			return true;
		}

		// The sample of a channel at a frame, zero past the end.
		internal float Sample(long frame, int channel)
		{
			long index = frame * m_Channels + Math.Min(channel, m_Channels - 1);
			return frame < 0 || index >= m_Data.Length ? 0f : m_Data[index];
		}
	}

	public class AudioBehaviour : Behaviour
	{
	}

	public sealed class AudioSource : AudioBehaviour
	{
		sealed class Voice
		{
			public AudioClip m_Clip;
			public double m_Position;
			public float m_VolumeScale;
		}

		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_PlayOnAwake = true;

		bool m_Playing;
		double m_Position;
		readonly List<Voice> m_OneShots = new List<Voice>();

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		// A source without a clip plays silence until it is stopped, so that its filters run.
		public bool isPlaying
		{
			get { return m_Playing || m_OneShots.Count > 0; }
		}

		public void Play()
		{
			m_Playing = true;
			m_Position = 0;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null)
			{
				m_OneShots.Add(new Voice { m_Clip = clip, m_VolumeScale = volumeScale });
			}
		}

		internal override void EngineAwake()
		{
			if (m_PlayOnAwake)
			{
				Play();
			}
		}

		internal void Render(float[] block)
		{
			if (m_Playing && m_Clip != null)
			{
				// Unlike Unity, this stub never applies the source's volume, to the clip or to
				// one-shots; Unity scales both by it.
				m_Position = Write(block, m_Clip, m_Position, 1f);
				m_Playing = m_Position < m_Clip.samples;
			}
			foreach (Voice voice in m_OneShots)
			{
				voice.m_Position = Write(block, voice.m_Clip, voice.m_Position, voice.m_VolumeScale);
			}
			m_OneShots.RemoveAll(v => v.m_Position >= v.m_Clip.samples);
		}

		double Write(float[] block, AudioClip audioClip, double position, float volumeScale)
		{
			double step = (double)audioClip.frequency / Engine.kSampleRate;
			int frames = block.Length / Engine.kChannelCount;
			for (int frame = 0; frame < frames; frame++)
			{
				long clipFrame = (long)position;
				for (int channel = 0; channel < Engine.kChannelCount; channel++)
				{
					block[frame * Engine.kChannelCount + channel] += audioClip.Sample(clipFrame, channel) * volumeScale;
				}
				position += step;
			}
			return position;
		}
	}
}

namespace UnityEngine.Audio
{
	// A snapshot sets the level of the whole mix; the mix moves to the last one transitioned to over its time, a block at a time.
	public class AudioMixerSnapshot : Object
	{
		internal static AudioMixerSnapshot s_Current;
		static float s_StartVolume;
		static double s_StartTime;
		static float s_Duration;

		public float m_Volume = 1f;

		internal static float Volume
		{
			get { return s_Current == null ? 1f : Mathf.Lerp(s_StartVolume, s_Current.m_Volume, s_Duration > 0f ? (float)((AudioSettings.dspTime - s_StartTime) / s_Duration) : 1f); }
		}

		public void TransitionTo(float timeToReach)
		{
			s_StartVolume = Volume;
			s_StartTime = AudioSettings.dspTime;
			s_Duration = timeToReach;
			s_Current = this;
		}
	}
}
