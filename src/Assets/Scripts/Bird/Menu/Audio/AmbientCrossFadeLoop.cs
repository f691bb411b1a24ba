/*
 * Repeats one clip on two audio sources by starting a new playback every m_LoopDuration seconds on
 * whichever source is idle. A clip longer than the loop duration therefore overlaps its own next
 * start. Play restarts the coroutine, and the coroutine calls Play again after its wait, which
 * keeps the loop going until Stop is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Bird.Menu
{
    public class AmbientCrossFadeLoop : MonoBehaviour
    {
        public AudioClip m_AudioClip;
        [Range(0,1)] public float m_Volume;
        public float m_LoopDuration;
        public AudioSource m_AudioSourceA;
        public AudioSource m_AudioSourceB;
        
        IEnumerator m_LoopRoutine = null;

        /// <summary>
        /// Prefers source A; B is used only while A is still playing.
        /// </summary>
        AudioSource FreeAudioSource
        {
            get
            {
                if (!m_AudioSourceA.isPlaying)
                {
                    return m_AudioSourceA;
                }
                else if (!m_AudioSourceB.isPlaying)
                {
                    return m_AudioSourceB;
                }
                Debug.LogError("No free audio source.");
                return null;
            }
        }

        void Awake()
        {
            // Clip and volume are set once here, so later changes to m_Volume do not reach the
            // sources.
            m_AudioSourceA.clip = m_AudioClip;
            m_AudioSourceB.clip = m_AudioClip;
            
            m_AudioSourceA.volume = m_Volume; 
            m_AudioSourceB.volume = m_Volume;
        }

        public void Play()
        {
            Stop();
            
            m_LoopRoutine = LoopRoutine();
            StartCoroutine(m_LoopRoutine);
        }

        public void Stop()
        {
            if (m_LoopRoutine != null)
            {
                StopCoroutine(m_LoopRoutine);
                m_LoopRoutine = null;
            }
        }
        
        private IEnumerator LoopRoutine()
        {
            FreeAudioSource.Play();
            
            yield return new WaitForSeconds(m_LoopDuration);
            Play(); 
        }
    }
}
