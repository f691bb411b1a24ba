/*
 * Refreshes the settings bar for the selected bird. The playback button is enabled only when the
 * bird has a path, and its icon shows whether the step sequencer is playing; the beat division
 * button shows an icon supplied by the caller.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bird.Draw
{
    public class UIBirdSettingsBar : MonoBehaviour
    {
        [Header("Playback Button")]
        public Button m_PlaybackButton;
        public Sprite[] m_PlaybackButtonIcons;

        [Header("Beat Division Button")]
        public Button m_BeatDivisionButton;

        public Button m_MusicalScaleButton;

        public void ReloadForBird(Bird bird, Sprite beatIcon)
        {
            ReloadPlaybackButtonForBird(bird);
            ReloadBeatDivisionButton(beatIcon);
        }

        public void SetInteractable(bool interactable)
        {
            m_PlaybackButton.interactable = interactable;
            m_BeatDivisionButton.interactable = interactable;
        }

        public void ReloadPlaybackButtonForBird(Bird bird)
        {
            m_PlaybackButton.interactable = bird.HasPath;

            bool isPlaying = bird.m_StepSequencer.IsPlaying;

            // Icon 0 is shown when stopped and icon 1 when playing, so the array needs two
            // entries.
            Sprite playbackIcon = isPlaying ? m_PlaybackButtonIcons[1] : m_PlaybackButtonIcons[0];
            m_PlaybackButton.image.sprite = playbackIcon;
        }

        public void ReloadBeatDivisionButton(Sprite icon)
        {
            m_BeatDivisionButton.image.sprite = icon;
        }
    }
}
