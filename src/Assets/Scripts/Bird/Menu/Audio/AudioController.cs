/*
 * Loads the audio data of all menu clips one after another, then starts the two ambient loops. It
 * also forwards menu index changes and selections to the sound effects component. AudioClips
 * gathers the clips from the ambient loops and the sound effects, and Load and Unload both walk
 * that same list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Bird.Menu
{
    public class AudioController : MonoBehaviour, ILoadable
    {
        public AmbientCrossFadeLoop m_AmbientChords;
        public AmbientCrossFadeLoop m_AmbientMelody;
        
        public MenuSoundEffects m_MenuSoundEffects;

        /// <summary>
        /// Builds a new array on each access: chords first, then melody, then the sound effect
        /// clips in their own order.
        /// </summary>
        private AudioClip[] AudioClips
        {
            get
            {
                AudioClip[] menuSoundEffectAudioClips = m_MenuSoundEffects.AudioClips;
                
                int n = 2 + menuSoundEffectAudioClips.Length;
                AudioClip[] clips = new AudioClip[n];

                int i = 0;

                clips[i++] = m_AmbientChords.m_AudioClip;
                clips[i++] = m_AmbientMelody.m_AudioClip;
                
                foreach (AudioClip clip in menuSoundEffectAudioClips)
                {
                    clips[i++] = clip;
                }

                return clips;
            }
        }

        public IEnumerator Load()
        {
            foreach (AudioClip audioClip in AudioClips)
            {
                audioClip.LoadAudioData();
                
                // Waits one frame at a time until the clip leaves the Loading state, so the clips
                // load strictly one by one.
                while (audioClip.loadState == AudioDataLoadState.Loading)
                {
                    yield return null;
                }
                
                // A failed clip is only logged; loading moves on to the next clip, and the ambient
                // loops still start afterwards.
                if (audioClip.loadState == AudioDataLoadState.Failed)
                {
                    Debug.LogError("Failed to load audio clip: " + audioClip.name);
                }
            }
            
            OnAudioClipsLoaded();
        }
        
        public IEnumerator Unload()
        {
            foreach (AudioClip audioClip in AudioClips)
            {
                audioClip.UnloadAudioData();
            }
            
            yield return null;
        }

        private void OnAudioClipsLoaded()
        {
            m_AmbientChords.Play();
            m_AmbientMelody.Play();
        }
        
        public void OnMenuIndexChanged(int fromIndex, int toIndex)
        {
            m_MenuSoundEffects.PlayIndexChangedSoundEffect(fromIndex, toIndex);
        }

        public void OnEnvironmentSelected()
        {
            m_MenuSoundEffects.PlayEnvironmentSelectedSoundEffect();
        }
    }
}
