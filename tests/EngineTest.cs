using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bird.Tests
{
	/// Each test starts on a fresh engine: one running, empty scene, with the mix and the errors recorded.
	public abstract class EngineTest
	{
		/// <summary>
		/// Every block mixed since the reset, in order; samples interleave the channels, so Channel
		/// takes every kChannelCount-th one.
		/// </summary>
		protected readonly List<float[]> m_Blocks = new List<float[]>();
		protected readonly List<string> m_Errors = new List<string>();
		protected readonly List<string> m_Logs = new List<string>();

		protected EngineTest()
		{
			Engine.Reset();
			Engine.AudioBlockMixed += block => m_Blocks.Add(block);
			Application.logMessageReceived += (message, stackTrace, type) =>
			{
				m_Logs.Add(message);
				// Warnings, asserts and exceptions all count as errors, so a test that asserts
				// m_Errors is empty fails on any of them.
				if (type != LogType.Log)
				{
					m_Errors.Add(message);
				}
			};
		}

		sealed class Driver : MonoBehaviour
		{
		}

		// A script for what needs one to run coroutines.
		protected static MonoBehaviour NewDriver()
		{
			return new GameObject("Driver").AddComponent<Driver>();
		}

		protected static void RunSeconds(float seconds)
		{
			// Runs whole frames only, so a time that is no multiple of the frame duration runs one
			// frame more.
			for (float time = 0f; time < seconds; time += Engine.kFrameDuration)
			{
				Engine.RunFrame();
			}
		}

		protected static float Peak(IEnumerable<float[]> blocks)
		{
			// Max throws on an empty sequence; with no blocks the peak is 0 instead.
			return blocks.SelectMany(b => b).Select(Mathf.Abs).DefaultIfEmpty(0f).Max();
		}

		// One channel of the mix: 0 left, 1 right.
		protected static float[] Channel(IEnumerable<float[]> blocks, int channel)
		{
			return blocks.SelectMany(b => b.Where((sample, i) => i % Engine.kChannelCount == channel)).ToArray();
		}

		// The index of the block that holds a moment of the mix.
		protected static int BlockAt(double seconds)
		{
			// Truncates, so any moment inside a block gives that block; callers add the count of
			// blocks before their start.
			return (int)(seconds * Engine.kSampleRate / Engine.kBlockFrameCount);
		}

		protected static AudioClip Tone(string name, float seconds, float frequency = 440f)
		{
			int frames = (int)(seconds * Engine.kSampleRate);
			AudioClip clip = AudioClip.Create(name, frames, 1, Engine.kSampleRate, false);
			var data = new float[frames];
			for (int i = 0; i < frames; i++)
			{
				data[i] = 0.5f * Mathf.Sin(2f * Mathf.PI * frequency * i / Engine.kSampleRate);
			}
			clip.SetData(data, 0);
			return clip;
		}
	}
}
