/*
 * Drives the drawing screen's UI: it builds one selection toggle per bird and passes button and
 * toggle presses to a responder. After each press it reads the current bird from a data source to
 * refresh the settings bar. While drawing is in progress the toggles and bar are made
 * non-interactable, and each handler logs an error and returns. Init must run before the
 * DrawingInProgress setter or the bird events, since it creates the toggle array they index into.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bird.Draw
{
    public class UIDrawCanvasController : WELSAVAN.UI.UICanvasController
    {
        public IDrawCanvasControllerResponder m_Responder;
        public IDrawCanvasControllerDataSource m_DataSource;

        [Header("Select Bird Toggle Group")]
        public ToggleGroup m_SelectBirdToggleGroup;
        private UISelectBirdToggle[] m_SelectBirdToggles;

        public UIBirdSettingsBar m_BirdSettingsBar;

        private bool m_DrawingInProgress;

        public bool DrawingInProgress
        {
            set
            {
                // Unchanged values return early, so interactability is applied only on a real
                // change.
                if (value == m_DrawingInProgress)
                {
                    return;
                }

                m_DrawingInProgress = value;

                bool interactable = !m_DrawingInProgress;

                foreach (UISelectBirdToggle toggle in m_SelectBirdToggles)
                {
                    toggle.m_Toggle.interactable = interactable;
                }

                m_BirdSettingsBar.SetInteractable(interactable);
            }
        }

        public void Init(int birdCount, int selectedIndex)
        {
            InstantiateSelectBirdToggles(birdCount, selectedIndex);
        }

        public override void CanvasControllerDidLoad()
        {
            Bird bird = m_DataSource.CurrentlySelectedBird();
            Sprite beatIcon = m_DataSource.IconForBeatDenominator(bird.BeatDenominator);
            m_BirdSettingsBar.ReloadForBird(bird, beatIcon);
        }

        private void InstantiateSelectBirdToggles(int count, int selectedIndex)
        {
            m_SelectBirdToggles = new UISelectBirdToggle[count];

            for (int i = 0; i < count; i++)
            {
                // isOn is set inside Create before the listener below is added, so the initially
                // selected toggle does not raise a selection.
                UISelectBirdToggle toggle = UISelectBirdToggle.Create(m_SelectBirdToggleGroup, i == selectedIndex);
                toggle.transform.SetParent(m_SelectBirdToggleGroup.transform, false);
                // A copy made on each iteration; capturing i itself would give every listener the
                // final loop value.
                int toggleIndex = i;
                toggle.m_Toggle.onValueChanged.AddListener(delegate (bool flag)
                {
                    OnBirdTogglePressed(toggle, toggleIndex);
                });
                m_SelectBirdToggles[i] = toggle;
            }
        }

        private void OnBirdTogglePressed(UISelectBirdToggle toggle, int index)
        {
            if (m_DrawingInProgress)
            {
                Debug.LogError("Select bird toggle should not be interactable whilst drawing.");
                return;
            }

            // In a toggle group this handler also runs for the toggle turning off; only the toggle
            // that is on acts.
            if (toggle.m_Toggle.isOn)
            {
                if (m_Responder != null)
                {
                    m_Responder.OnSelectBird(index);
                }

                // The bird is read after the responder has handled the selection, so the bar
                // reflects the new choice.
                Bird bird = m_DataSource.CurrentlySelectedBird();
                Sprite beatIcon = m_DataSource.IconForBeatDenominator(bird.BeatDenominator);
                m_BirdSettingsBar.ReloadForBird(bird, beatIcon);
            }
        }

        public void OnBackButtonPressed()
        {
            SceneTransitionManager.SharedTransitionManager.TransitionToMenu();
        }

        public void OnPlaybackButtonPressed()
        {
            if (m_DrawingInProgress)
            {
                Debug.LogError("Cannot toggle playback whilst drawing.");
                return;
            }

            if (m_Responder != null)
            {
                m_Responder.OnTogglePlayback();
            }

            Bird bird = m_DataSource.CurrentlySelectedBird();
            // Refreshed after the toggle, so the icon matches the new playing state.
            m_BirdSettingsBar.ReloadPlaybackButtonForBird(bird);
        }

        public void OnBeatDivisionButtonPressed()
        {
            if (m_DrawingInProgress)
            {
                Debug.LogError("Cannot alter beat division whilst drawing.");
                return;
            }

            if (m_Responder != null)
            {
                m_Responder.OnToggleBeatDivision();
            }

            Bird bird = m_DataSource.CurrentlySelectedBird();
            Sprite beatIcon = m_DataSource.IconForBeatDenominator(bird.BeatDenominator);
            // Only the beat icon is reloaded, from the bird's denominator after the responder's
            // change.
            m_BirdSettingsBar.ReloadBeatDivisionButton(beatIcon);
        }

        public void OnMusicalScaleButtonPressed()
        {
            if (m_DrawingInProgress)
            {
                Debug.LogError("Cannot alter musical scale whilst drawing.");
                return;
            }

            if (m_Responder != null)
            {
                // No settings bar refresh follows this change.
                m_Responder.OnToggleMusicalScale();
            }
        }

        public void OnSelectedBirdPathChanged(Bird bird, int birdIndex)
        {
            // birdIndex must be within the count passed to Init.
            UISelectBirdToggle toggle = m_SelectBirdToggles[birdIndex];
            toggle.SetHasPath(bird.HasPath, true);
            m_BirdSettingsBar.ReloadPlaybackButtonForBird(bird);
        }

        public void OnBirdAdvancedStep(int birdIndex)
        {
            UISelectBirdToggle toggle = m_SelectBirdToggles[birdIndex];
            toggle.AnimateStep();
        }
    }
}
