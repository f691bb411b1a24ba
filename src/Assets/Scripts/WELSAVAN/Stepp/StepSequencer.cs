/*
 * Drives a step sequence from the audio thread. Each buffer given to OnAudioFilterRead advances
 * the Metronome by the buffer's frame count, a beat moves the Stepper, and a new step triggers
 * that step's notes in the Instrument, which then renders into the buffer. The audio callback only
 * sets m_HasStepped, and Update on the main thread turns that flag into the OnAdvancedStep event.
 * Play makes sure the sound bank is loaded first, Pause only halts playback, and Stop also rewinds
 * the stepper and any metronome that is not shared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace WELSAVAN.Stepp
{
    [RequireComponent(typeof(AudioSource))]
    public class StepSequencer : MonoBehaviour
    {
        public bool m_PlayOnAwake;

        /// <summary>
        /// previousStep is null for the first step reported after Stop.
        /// </summary>
        public delegate void AdvancedStepAction(StepSequencer stepSequencer, int currentStep, int? previousStep);

        [SerializeField] private Metronome m_Metronome = new Metronome();
        [SerializeField] private Stepper m_Stepper = new Stepper();
        private Sequence m_Sequence = new Sequence();
        [SerializeField] private Instrument m_Instrument = new Instrument();
        
        private bool m_IsPlaying;
        private AudioSource m_AudioSource;
        private int m_OutputSampleRate;
        /// <summary>
        /// Starts at -1 so the first buffer's DSP time never matches it.
        /// </summary>
        private double m_LastFrameDSPTime = -1;
        /// <summary>
        /// Set on the audio thread when a step starts and cleared by Update on the main thread.
        /// </summary>
        private bool m_HasStepped;
        private int? m_StepOnPreviousUpdate;

        private const double kDefaultEstimatedMaximumSignalProcessingTimeMS = 23.21;
        Stopwatch m_UsageStopWatch = new Stopwatch();
        private double m_CurrentSignalProcessingTimeMS;
        /// <summary>
        /// Holds this default only until the first buffer replaces it with that buffer's duration
        /// in milliseconds.
        /// </summary>
        private double m_CurrentMaximumSignalProcessingTimeMS = kDefaultEstimatedMaximumSignalProcessingTimeMS;

        public int BeatsPerMinute
        {
            get => m_Metronome.BeatsPerMinute;
            set => m_Metronome.BeatsPerMinute = value;
        }
        
        public int NumberOfSteps
        {
            get => m_Stepper.NumberOfSteps;
            set
            {
                 // Counts below 1 are ignored; in play mode the sequence is also re-initialised
                 // for the new count.
                 if (value < 1)
                 {
                     return;
                 }
                 
                 m_Stepper.NumberOfSteps = value;
    
                 if (Application.isPlaying)
                 {
                     m_Sequence.Init(value);
                 }
            }
        }

        public int CurrentStep
        {
            get => m_Stepper.CurrentStep;
            set => m_Stepper.CurrentStep = value;
        }

        public int NumberOfBeatsPerStep
        {
            get => m_Stepper.NumberOfBeatsPerStep;
            set
            {
                if (value < 1)
                {
                    return;
                }
                
                m_Stepper.NumberOfBeatsPerStep = value;
            }
        }
        
        public int CurrentBeat
        {
            get => m_Stepper.CurrentBeat;
            set => m_Stepper.CurrentBeat = value;
        }

        public Sequence Sequence => m_Sequence;

        public SoundBank SoundBank
        {
            get => m_Instrument.m_SoundBank;

            set
            {
                SoundBank newSoundBank = value;
                
                // Setting the same bank again, or null over null, does nothing.
                if (m_Instrument.m_SoundBank == null && newSoundBank == null || m_Instrument.m_SoundBank != null && m_Instrument.m_SoundBank.Equals(newSoundBank))
                {
                    return;
                }
                
                // While playing, the new bank is loaded first and swapped in only by the
                // completion, so notes keep coming from the old bank until then.
                if (Application.isPlaying && m_IsPlaying && newSoundBank != null)
                {
                    newSoundBank.Load(this, () => m_Instrument.m_SoundBank = newSoundBank);
                }
                else
                {
                    m_Instrument.m_SoundBank = newSoundBank;    
                }
            }
        }

        public bool IsPlaying => m_IsPlaying;

        public AudioSource AudioSource => m_AudioSource;

        /// <summary>
        /// [0f, 1f] Where the sequencer is located inside the steps and beats
        /// </summary>
        public float PlaybackPosition01
        {
            get
            {
                // With 8 steps, 2 beats per step, step 3, beat 1 and half a beat elapsed, the
                // result is 3 * 0.125 + 1 * 0.0625 + 0.5 * 0.0625 = 0.46875.
                float normalizedStepWidth = 1f / NumberOfSteps;
                float normalizedBeatWidth = normalizedStepWidth / NumberOfBeatsPerStep;
                return (CurrentStep * normalizedStepWidth) + (m_Stepper.CurrentBeat * normalizedBeatWidth) + ((float)m_Metronome.CurrentBeatTime01 * normalizedBeatWidth);
            }
        }

        // Interface
        public event AdvancedStepAction OnAdvancedStep;
        
        private void Awake()
        {
            Init();
        }

        void Start()
        {
            // Checked in Start rather than Awake, so a sound bank assigned by another script's
            // Awake is already in place.
            if (m_PlayOnAwake)
            {
                if (SoundBank == null)
                {
                    Debug.LogError("Cannot 'play on awake'. The sound bank is not set. Configure it in the inspector or set it via the SoundBank property.");
                    return;
                }
                Play();
            }
        }
        
        void Update()
        {
            if (IsPlaying)
            {
                MonitorForStepChange();
            }
        }
        
        private void Init()
        {
            m_AudioSource = GetComponent<AudioSource>();
            // The source is played so that this component's OnAudioFilterRead keeps receiving
            // buffers.
            m_AudioSource.Play();
            
            m_OutputSampleRate = AudioSettings.outputSampleRate;
            m_Sequence.Init(m_Stepper.NumberOfSteps);
            m_Instrument.Init();
        }

        private void OnAudioFilterRead(float[] bufferData, int bufferChannels)
        {
            m_UsageStopWatch.Reset();
            m_UsageStopWatch.Start();
            
            if (m_IsPlaying)
            {
                // bufferData interleaves the channels, so 2048 floats in stereo make 1024 frames.
                int totalNumberOfFramesInBuffer = bufferData.Length / bufferChannels;
                double currentDSPTime = AudioSettings.dspTime;
                // The result is either Metronome.NoBeat or the frame handed to TriggerNote for
                // every note of a new step.
                int frameWhereNextBeatHappens = m_Metronome.Advance(totalNumberOfFramesInBuffer, m_OutputSampleRate, currentDSPTime);
                
                // BUG: Unity will run OnAudioFilterRead multiple times in a row sometimes (3 or sometimes 5 times for every other time it
                // only runs once (every frame), unpredictably. Not sure why it does this.
                if (m_LastFrameDSPTime == currentDSPTime)
                {
                    // A repeated callback with an unchanged DSP time fires no beat, so one beat
                    // cannot advance the stepper twice.
                    frameWhereNextBeatHappens = Metronome.NoBeat;
                }
                m_LastFrameDSPTime = currentDSPTime;
                
                // Beat
                if (frameWhereNextBeatHappens != Metronome.NoBeat)
                {
                    // Only the first beat of a step returns a step; every other beat returns
                    // Stepper.NoStep and triggers nothing.
                    int currentStep = m_Stepper.Beat();

                    if (currentStep != Stepper.NoStep)
                    {
                        List<NoteId> notes = m_Sequence.NotesForStepNonAlloc(currentStep);

                        foreach (NoteId noteId in notes)
                        {
                            m_Instrument.TriggerNote(noteId, frameWhereNextBeatHappens);
                        }

                        m_HasStepped = true;
                    }
                }
                
                // Render
                m_Instrument.Render(bufferData, bufferChannels, m_OutputSampleRate);
            }
            else if (m_Instrument.HasNotesInProgress)
            {
                m_Instrument.Render(bufferData, bufferChannels, m_OutputSampleRate);
            }

            // This is the buffer's duration in milliseconds: 1024 frames at 48000 Hz give about
            // 21.33 ms. It is the denominator of EstimatedCurrentSignalProcessingTime01.
            m_CurrentMaximumSignalProcessingTimeMS = (1.0f / m_OutputSampleRate * (bufferData.Length / bufferChannels) * 1000);

            m_UsageStopWatch.Stop();
            m_CurrentSignalProcessingTimeMS = m_UsageStopWatch.Elapsed.TotalMilliseconds;
        }

        public void Play()
        {
            if (!AssertReadyToPlay())
            {
                return;
            }

            // If the bank still needs loading, playback starts from the load's completion, and
            // IsPlaying stays false until then.
            if (SoundBank.IsLoaded)
            {
                StartPlaying();
            }
            else
            {
                SoundBank.Load(this, () =>
                {
                    StartPlaying();
                });
            }
        }

        private void StartPlaying()
        {
            m_IsPlaying = true;
        }
        
        public void Stop()
        {
            m_IsPlaying = false;

            m_Stepper.Reset();
            // A metronome handed in through ShareMetronome is not rewound, so whatever else uses
            // it keeps its timing.
            if (!m_Metronome.m_IsShared)
            {
                m_Metronome.Reset();
            }

            // Makes the next OnAdvancedStep report a null previous step.
            m_StepOnPreviousUpdate = null;
        }
        
        private bool AssertReadyToPlay()
        {
            if (m_IsPlaying)
            {
                Debug.LogError("Sequencer is already playing.", this.gameObject);
                return false;
            }

            if (SoundBank == null)
            {
                Debug.LogError("Cannot play sequencer. The sound bank is not set. Configure it in the inspector or set it via the SoundBank property.");
                return false;
            }
            
            return true;
        }

        public void Pause()
        {
            // Unlike Stop, this keeps the stepper and metronome positions, so a later Play
            // continues from the same step.
            m_IsPlaying = false;
        }
        
        public void AddNoteAtStep(NoteId noteId, int step)
        {
            m_Sequence.AddNoteAtStep(noteId, step);        
        }

        public void RemoveNoteAtStep(NoteId noteId, int step)
        {
            m_Sequence.RemoveNoteAtStep(noteId, step);
        }
        
        private void MonitorForStepChange()
        {
            if (m_HasStepped)
            {
                m_HasStepped = false;
                
                // Reads the step at frame time; if several steps passed since the last Update,
                // only the latest one is reported.
                int currentStep = CurrentStep;
                OnAdvancedStep?.Invoke(this, currentStep, m_StepOnPreviousUpdate);

                m_StepOnPreviousUpdate = currentStep;
            }
        }

        public void ShareMetronome(Metronome metronome)
        {
            // Marked as shared so that Stop on this sequencer leaves it running.
            metronome.m_IsShared = true;
            m_Metronome = metronome;
        }

        public int NumberOfNotesInProgress => m_Instrument.NumberOfNotesInProgress;
        public int NumberOfAvailableVoices => m_Instrument.NumberOfAvailableVoices;
        public double CurrentSignalProcessingTime => m_CurrentSignalProcessingTimeMS;
        /// <summary>
        /// A value near 1 means processing took about as long as the buffer lasts.
        /// </summary>
        public double EstimatedCurrentSignalProcessingTime01 => CurrentSignalProcessingTime / m_CurrentMaximumSignalProcessingTimeMS;
    }
}
