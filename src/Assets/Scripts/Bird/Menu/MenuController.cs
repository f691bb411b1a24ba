/*
 * Runs the environment menu. Previous and Next move an index over the environment names, turning
 * the selection cube, blending the skybox and telling the audio controller. Select plays the
 * select sound, posts an analytics event, waits the clip's length, then asks the shared
 * SceneTransitionManager for that scene. Once selection starts, m_IsSelecting blocks any further
 * move or selection.
 */
using System.Collections;
using UnityEngine;

namespace Bird.Menu
{
    /// <summary>
    /// Browses the environments, in the order Sky, Flock, Dive, and transitions to the one selected.
    /// </summary>
    public class MenuController : MonoBehaviour
    {
        private static readonly string[] kEnvironmentNames = { "Sky", "Flock", "Dive" };

        public EnvironmentSelectionCube m_SelectionCube;
        public MenuSkyboxTransition m_SkyboxTransition;
        public AudioController m_AudioController;

        private int m_Index;

        private bool m_IsSelecting;

        public void OnPreviousPressed()
        {
            ShowIndex(m_Index - 1);
        }

        public void OnNextPressed()
        {
            ShowIndex(m_Index + 1);
        }

        public void OnSelectPressed()
        {
            if (m_IsSelecting)
            {
                return;
            }

            StartCoroutine(SelectRoutine(kEnvironmentNames[m_Index]));
        }

        // The select sound plays out before the transition starts; meanwhile the menu takes no other press.
        private IEnumerator SelectRoutine(string environmentName)
        {
            m_IsSelecting = true;

            m_AudioController.OnEnvironmentSelected();
            Analytics.PostEnvironmentSelected(environmentName);

            yield return new WaitForSeconds(m_AudioController.m_MenuSoundEffects.m_SelectEnvironmentAudioClip.length);

            SceneTransitionManager.SharedTransitionManager.TransitionToScene(environmentName);
        }

        private void ShowIndex(int index)
        {
            // An index outside the list is ignored, so Previous on Sky and Next on Dive do nothing
            // and no component is told.
            if (m_IsSelecting || index < 0 || index >= kEnvironmentNames.Length)
            {
                return;
            }

            int previousIndex = m_Index;
            m_Index = index;

            m_SelectionCube.TransitionToRotationAtIndex(index);
            // With three environments the skybox target runs 0, 0.5 and 1: Flock at index 1 gives
            // 1 / 2f = 0.5.
            m_SkyboxTransition.TransitionSkyboxToTarget01(index / 2f, index);
            m_AudioController.OnMenuIndexChanged(previousIndex, index);
        }
    }
}
