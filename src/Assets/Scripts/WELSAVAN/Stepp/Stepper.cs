/*
 * Counts beats into steps: Beat moves a beat counter inside the current step and reports a step
 * only when a new one begins, wrapping at the configured counts. A null current step means the
 * stepper has not started, and both Reset and a shrinking step count produce that state.
 */
using System;
using UnityEngine;

namespace WELSAVAN.Stepp
{
    [Serializable]
    public class Stepper
    {
        private const int kDefaultNumberOfSteps = 8;
        
        [SerializeField] private int m_NumberOfSteps = kDefaultNumberOfSteps;
        [SerializeField] private int m_NumberOfBeatsPerStep = 1;
        
        private int? m_CurrentStep;
        private int m_CurrentBeat;
        
        public static int NoStep => -1;

        public int NumberOfSteps
        {
            get => m_NumberOfSteps;
            set
            {
                // When the current step no longer fits, the stepper restarts at step 0 on the next
                // beat.
                if (m_CurrentStep != null && m_CurrentStep > value - 1)
                {
                    m_CurrentStep = null;
                }
                m_NumberOfSteps = value;
            }
        }

        public int CurrentStep
        {
            // Before the first beat this reads 0 rather than null.
            get => m_CurrentStep ?? 0;
            set => m_CurrentStep = value;
        }
        
        public int NumberOfBeatsPerStep
        {
            get => m_NumberOfBeatsPerStep;
            set
            {
                if (m_CurrentBeat > value -1)
                {
                    m_CurrentBeat = 0;
                }
                m_NumberOfBeatsPerStep = value;
            }
        }

        public int CurrentBeat
        {
            get => m_CurrentBeat;
            set => m_CurrentBeat = value;
        }

        public int Beat()
        {
            // The first beat after a reset starts step 0 and reports it at once.
            if (m_CurrentStep == null)
            {
                m_CurrentStep = 0;
                m_CurrentBeat = 0;
                return m_CurrentStep.Value;
            }
            
            int stepOn = NoStep;
            
            // With 2 beats per step and 4 steps, successive calls return 0, NoStep, 1, NoStep, 2,
            // NoStep, 3, NoStep, 0.
            m_CurrentBeat = (m_CurrentBeat + 1) % m_NumberOfBeatsPerStep;
            if (m_CurrentBeat == 0)
            {
                m_CurrentStep = (m_CurrentStep + 1) % m_NumberOfSteps;
                stepOn = m_CurrentStep.Value;
            }

            return stepOn;
        }

        public void Reset()
        {
            m_CurrentStep = null;
            m_CurrentBeat = 0;
        }
    }
}
