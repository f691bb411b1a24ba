/*
 * Exercises the Loopa synth and its SoundBank by building banks in code, playing notes with NoteOn
 * and NoteOff, running the engine for simulated seconds and reading the captured audio blocks and
 * error log. The tests cover the envelope's shape, a clip's loop region, loading through a
 * coroutine, and playing before a bank loads.
 */
using System.Linq;
using UnityEngine;
using WELSAVAN.Loopa;
using Xunit;

namespace Bird.Tests
{
	public class LoopaTests : EngineTest
	{
		/// <summary>
		/// Maps every clip to C4 and loops it over its whole length, so a note holds while it is
		/// on; two clips give a duplicate C4.
		/// </summary>
		static SoundBank Bank(params AudioClip[] clips)
		{
			SoundBank bank = ScriptableObject.CreateInstance<SoundBank>();
			bank.m_Items = clips.Select(clip => new SoundBankItem
			{
				m_NoteId = NoteId.C4,
				m_AudioClip = clip,
				m_AudioClipLoopIndices = new LoopIndices(0, clip.samples - 1)
			}).ToArray();
			return bank;
		}

		[Fact]
		public void NoteOnSoundsAndNoteOffReleasesItToSilence()
		{
			Loopa loopa = new GameObject("Synth").AddComponent<Loopa>();
			loopa.SoundBank = Bank(Tone("C4", 0.5f));
			loopa.EnvelopeSettings = new EnvelopeSettings { m_AttackDurationMS = 10f, m_ReleaseDurationMS = 50f };
			RunSeconds(0.1f);

			loopa.NoteOn(NoteId.C4);
			// The 0.5 s tone still sounds after a second because the bank loops it.
			RunSeconds(1f);
			Assert.Equal(1, loopa.ActiveNoteCount);
			Assert.True(Peak(m_Blocks.Skip(m_Blocks.Count - 10)) > 0.3f);

			loopa.NoteOff(NoteId.C4);
			RunSeconds(0.5f);
			Assert.Equal(0, loopa.ActiveNoteCount);
			Assert.Equal(0f, Peak(m_Blocks.Skip(m_Blocks.Count - 5)));
			Assert.Empty(m_Errors);
		}

		// A clip of one constant value: the mix is the envelope. Attack 800 ms, release 2000 ms, as the Swell button gives.
		[Fact]
		public void TheEnvelopeTakesItsTimesFromItsSettingsAndBothChannelsFollowIt()
		{
			AudioClip level = AudioClip.Create("Level", Engine.kSampleRate, 1, Engine.kSampleRate, false);
			level.SetData(Enumerable.Repeat(0.5f, Engine.kSampleRate).ToArray(), 0);
			Loopa loopa = new GameObject("Synth").AddComponent<Loopa>();
			loopa.SoundBank = Bank(level);
			loopa.EnvelopeSettings = new EnvelopeSettings { m_AttackDurationMS = 800f, m_ReleaseDurationMS = 2000f };
			RunSeconds(0.1f);

			loopa.NoteOn(NoteId.C4);
			RunSeconds(1f);
			loopa.NoteOff(NoteId.C4);
			RunSeconds(1.5f);

			float[] left = Channel(m_Blocks, 0);
			Assert.Equal(left, Channel(m_Blocks, 1));
			// With a constant clip the output is 0.5 times the envelope: start is the first sound,
			// held the first sample at 0.45 (90%), release the first drop after that, and faded
			// the first sample down to a thirtieth of the level before the drop.
			int start = System.Array.FindIndex(left, sample => sample > 0f);
			int held = System.Array.FindIndex(left, start, sample => sample >= 0.9f * 0.5f);
			int release = Enumerable.Range(held, left.Length - held).First(i => left[i] < left[i - 1]);
			int faded = System.Array.FindIndex(left, release, sample => sample <= left[release - 1] / 30f);
			// So the attack reaches 90% in 0.26 to 0.27 s and the release falls to a thirtieth in
			// 0.98 to 0.99 s.
			Assert.InRange((held - start) / (float)Engine.kSampleRate, 0.26f, 0.27f);
			Assert.InRange((faded - release) / (float)Engine.kSampleRate, 0.98f, 0.99f);
		}

		// A rising clip of 0.1 s at 44100 Hz, looped from its middle to its last frame: past its end the note plays the
		// loop's frames only, never the clip's first half, and reads no frame beyond the clip.
		[Fact]
		public void ALoopRepeatsFromItsStartFrameToItsEndFrame()
		{
			int frames = 4410;
			AudioClip ramp = AudioClip.Create("Ramp", frames, 1, 44100, false);
			// Frame i holds 0.5 × (i + 1) / 4410, so the loop's first frame, 2205, is about 0.25
			// and the last is 0.5.
			ramp.SetData(Enumerable.Range(0, frames).Select(i => 0.5f * (i + 1) / frames).ToArray(), 0);
			SoundBank bank = Bank(ramp);
			bank.m_Items[0].m_AudioClipLoopIndices = new LoopIndices(frames / 2, frames);
			Loopa loopa = new GameObject("Synth").AddComponent<Loopa>();
			loopa.SoundBank = bank;
			loopa.EnvelopeSettings = new EnvelopeSettings { m_AttackDurationMS = 1f };
			RunSeconds(0.1f);

			loopa.NoteOn(NoteId.C4);
			int start = m_Blocks.Count;
			RunSeconds(0.5f);

			Assert.Empty(m_Errors);
			// From 0.15 s after note-on, past the clip's end, the lowest sample must stay near
			// 0.25; any frame of the first half would fall below it.
			Assert.InRange(Channel(m_Blocks.Skip(start + BlockAt(0.15)), 0).Min(), 0.24f, 0.26f);
		}

		[Fact]
		public void SoundBankLoadsThroughACoroutineAndSkipsADuplicateNote()
		{
			SoundBank bank = Bank(Tone("C4", 0.1f), Tone("Other C4", 0.1f));
			bool completed = false;

			// Load does not finish by itself; the callback runs only once the engine has run
			// frames.
			bank.Load(NewDriver(), () => completed = true);
			Assert.False(completed);

			RunSeconds(0.1f);

			Assert.True(completed);
			Assert.True(bank.IsLoaded);
			Note note;
			Assert.True(bank.TryGetNote(NoteId.C4, out note));
			Assert.Single(m_Errors);
		}

		[Fact]
		public void PlayingBeforeTheSoundBankLoadsIsAnError()
		{
			Loopa loopa = new GameObject("Synth").AddComponent<Loopa>();
			loopa.SoundBank = Bank(Tone("C4", 0.1f));

			// The bank was never loaded, so the note does not start and one error is logged.
			loopa.NoteOn(NoteId.C4);

			Assert.Equal(0, loopa.ActiveNoteCount);
			Assert.Single(m_Errors);
		}
	}
}
