/*
 * Tests the StepSequencer, its Metronome, Stepper and SoundBank: each sequencer is built on a new
 * GameObject with a bank made in code and records every step it reports, while the engine runs for
 * simulated seconds and the audio blocks and error log are read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WELSAVAN.Stepp;
using Xunit;

namespace Bird.Tests
{
	public class SteppTests : EngineTest
	{
		static SoundBank Bank(params SoundBankItem[] items)
		{
			SoundBank bank = ScriptableObject.CreateInstance<SoundBank>();
			bank.m_Items = items;
			return bank;
		}

		static SoundBankItem Item(NoteId noteId, AudioClip clip)
		{
			return new SoundBankItem { m_NoteId = noteId, m_AudioClip = clip };
		}

		StepSequencer Sequencer(SoundBank bank, int numberOfSteps, List<int> steps)
		{
			StepSequencer sequencer = new GameObject("Sequencer").AddComponent<StepSequencer>();
			sequencer.SoundBank = bank;
			sequencer.NumberOfSteps = numberOfSteps;
			// The handler keeps only the new step and drops the previous one.
			sequencer.OnAdvancedStep += (s, step, previous) => steps.Add(step);
			return sequencer;
		}

		[Fact]
		public void SequencerPlaysItsNotesOnTheBeatsAndStepsOn()
		{
			var steps = new List<int>();
			StepSequencer sequencer = Sequencer(Bank(Item(NoteId.C4, Tone("C4", 0.1f))), 4, steps);
			sequencer.AddNoteAtStep(NoteId.C4, 0);
			sequencer.AddNoteAtStep(NoteId.C4, 2);

			sequencer.Play();
			RunSeconds(1.6f);

			// 120 beats a minute: steps at 0, 0.5, 1 and 1.5 seconds from the first block.
			Assert.Equal(new[] { 0, 1, 2, 3 }, steps);
			Assert.True(Peak(m_Blocks.Skip(BlockAt(0)).Take(2)) > 0.4f);
			// The 0.1 s tones leave 0.3 to 0.65 s silent, and step 3 has no note, so all after 1.3
			// s is silent; the run ends before step 0 comes back at 2 s.
			Assert.Equal(0f, Peak(m_Blocks.Skip(BlockAt(0.3)).Take(BlockAt(0.65) - BlockAt(0.3))));
			Assert.True(Peak(m_Blocks.Skip(BlockAt(1.0)).Take(2)) > 0.4f);
			Assert.Equal(0f, Peak(m_Blocks.Skip(BlockAt(1.3))));
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void ASequencerPlayingWithoutASoundBankStaysSilent()
		{
			var steps = new List<int>();
			StepSequencer sequencer = Sequencer(Bank(Item(NoteId.C4, Tone("C4", 0.1f))), 4, steps);
			sequencer.AddNoteAtStep(NoteId.C4, 0);
			sequencer.Play();
			RunSeconds(0.2f);

			// With the bank removed mid-play the sequencer keeps stepping: 2.4 s in all reaches 0,
			// 1, 2, 3 and step 0 again at 2 s, whose note makes no sound.
			sequencer.SoundBank = null;
			int start = m_Blocks.Count;
			RunSeconds(2.2f);

			Assert.Null(sequencer.SoundBank);
			Assert.Equal(new[] { 0, 1, 2, 3, 0 }, steps);
			Assert.Equal(0f, Peak(m_Blocks.Skip(start)));
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void SharedMetronomeGivesEverySequencerTheSameBeats()
		{
			var metronome = new Metronome();
			SoundBank bank = Bank(Item(NoteId.C4, Tone("C4", 0.1f)));
			var firstSteps = new List<int>();
			var secondSteps = new List<int>();
			StepSequencer first = Sequencer(bank, 8, firstSteps);
			StepSequencer second = Sequencer(bank, 8, secondSteps);
			first.ShareMetronome(metronome);
			second.ShareMetronome(metronome);

			first.Play();
			second.Play();
			RunSeconds(1.6f);

			// Each buffer advances the shared metronome once, so both keep the tempo of one.
			Assert.Equal(new[] { 0, 1, 2, 3 }, firstSteps);
			Assert.Equal(firstSteps, secondSteps);
		}

		[Fact]
		public void MetronomeBeatsOnTheFirstFrameAfterAReset()
		{
			var metronome = new Metronome { BeatsPerMinute = 60 };
			metronome.Advance(400, 1000, 0.0);

			metronome.Reset();
			// After Reset the next Advance returns 0, the first frame, though the earlier call had
			// already begun the count.
			Assert.Equal(0, metronome.Advance(400, 1000, 0.4));
		}

		[Fact]
		public void SoundBankLoadsThroughACoroutineAndSkipsADuplicateNote()
		{
			AudioClip c4 = Tone("C4", 0.1f);
			// C4 appears twice and D4 shares the first C4's clip; only the repeated C4 is an
			// error, the first C4 is kept, as its frame count shows, and a shared clip is allowed.
			SoundBank bank = Bank(Item(NoteId.C4, c4), Item(NoteId.C4, Tone("Other C4", 0.2f)), Item(NoteId.D4, c4));
			bool completed = false;

			bank.Load(NewDriver(), () => completed = true);
			Assert.False(completed);
			// Right after Load the bank is still loading until frames run.
			Assert.True(bank.IsLoading);

			RunSeconds(0.1f);

			Assert.True(completed);
			Assert.True(bank.IsLoaded);
			Note note;
			Assert.True(bank.TryGetNote(NoteId.C4, out note));
			Assert.Equal(c4.samples, note.m_AudioData.FrameCount);
			Assert.True(bank.TryGetNote(NoteId.D4, out note));
			Assert.Single(m_Errors);
		}

		[Fact]
		public void StepperStepsOnAfterItsBeatsPerStep()
		{
			var stepper = new Stepper { NumberOfSteps = 3, NumberOfBeatsPerStep = 2 };

			// With 2 beats a step, only each step's first beat returns it, the others return
			// NoStep, and after step 2 it wraps to 0.
			var steps = Enumerable.Range(0, 7).Select(i => stepper.Beat()).ToArray();
			Assert.Equal(new[] { 0, Stepper.NoStep, 1, Stepper.NoStep, 2, Stepper.NoStep, 0 }, steps);

			// Fewer steps than the current one starts the steps over; fewer beats starts the beats over.
			stepper.Beat();
			// These two beats leave step 1 current, not below the new count of 1, so a beat then
			// returns 0 and the next NoStep.
			stepper.Beat();
			stepper.NumberOfSteps = 1;
			Assert.Equal(0, stepper.Beat());
			Assert.Equal(Stepper.NoStep, stepper.Beat());
			// That last beat was the step's second, past a count of 1, so the beat count restarts
			// at 0.
			stepper.NumberOfBeatsPerStep = 1;
			Assert.Equal(0, stepper.CurrentBeat);
		}
	}
}
