/*
 * Plays menu one-shots through a single audio source, either a clip chosen from a menu move's
 * start and end index or the selection clip. It also lists all of these clips so they can be
 * loaded up front.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Bird.Menu
{
    public class MenuSoundEffects : MonoBehaviour
    {
        public AudioClip[] m_ChangedEnvironmentAudioClips;
        public AudioClip m_SelectEnvironmentAudioClip;
        public AudioSource m_AudioSource;


        /// <summary>
        /// Returns the move clips in order followed by the selection clip, so the array is one
        /// longer than m_ChangedEnvironmentAudioClips.
        /// </summary>
        public AudioClip[] AudioClips
        {
            get
            {
                int n = m_ChangedEnvironmentAudioClips.Length + 1;
                AudioClip[] clips = new AudioClip[n];

                int i = 0;
                foreach (AudioClip menuSoundAudioClip in m_ChangedEnvironmentAudioClips)
                {
                    clips[i] = menuSoundAudioClip;
                    i++;
                }

                clips[i] = m_SelectEnvironmentAudioClip;
                i++;

                return clips;
            }
        }

        public void PlayIndexChangedSoundEffect(int fromIndex, int toIndex)
        {
            // This is to control the direction of movement
            int movingUp = toIndex < fromIndex ? 1 : 0;
            
            // Sum is the horizontal point of truncation from 0, so the bar at the truncation is not counted
            int offset = fromIndex + toIndex - movingUp;
            // Moving from 1 to 2 gives offset 3, and moving from 2 to 1 gives 1 + 2 - 1 = 2, so
            // each direction between two neighbours picks its own clip. The array must reach the
            // largest offset the menu can produce.
            AudioClip audioClip = m_ChangedEnvironmentAudioClips[offset];
            m_AudioSource.PlayOneShot(audioClip);
        }
        
        public void PlayEnvironmentSelectedSoundEffect()
        {
            m_AudioSource.PlayOneShot(m_SelectEnvironmentAudioClip);
        }
    }
}
