/*
 * Screen UI for the dive scene: the back button returns to the menu, and the clear button asks
 * m_Controller to clear all spawners. Nests are counted through OnNestCreated and OnNestDestroyed,
 * and the clear button is interactable only while that count is positive, with its icon fading in
 * or out over 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.UI;
using WELSAVAN.Utilities;

namespace Bird.Dive {
	
	public class UIDiveCanvasController : UICanvasController {
		
		[Header("Clear Button")]
		public Button m_ClearButton;
		public Image m_ClearButtonIcon;
		public Color m_ClearButtonIconColor;
		[HideInInspector] public DiveController m_Controller;
	
		private int m_NestCount;
		private AnimationRoutine m_ClearButtonIconAnimationRoutine = new AnimationRoutine();

		private void Awake() {
			// With no nests yet, this disables the button at start if it was interactable.
			UpdateClearButton();
		}

		public void OnBackButtonPressed() {
			SceneTransitionManager.SharedTransitionManager.TransitionToMenu();
		}

		public void OnClearAllButtonPressed() {
			m_Controller.ClearAllSpawners();
		}
		
		public void OnNestCreated() {
			m_NestCount++;
			UpdateClearButton();
		}

		public void OnNestDestroyed() {
			m_NestCount--;
			UpdateClearButton();
		}

		private void UpdateClearButton() {
			bool canClear = (m_NestCount > 0); 
			bool clearButtonCanClear = m_ClearButton.interactable;
			// Only a change of state animates: the icon is enabled before it fades in and disabled
			// after it fades out.
			if (canClear != clearButtonCanClear) {
				m_ClearButton.interactable = canClear;
				if (canClear) {
					m_ClearButtonIcon.enabled = true;
				}
				Color fromColor = m_ClearButtonIcon.color;
				Color toColor = canClear ? m_ClearButtonIconColor : ColorUtility.ColorWithAlpha(m_ClearButtonIconColor, 0f);
				m_ClearButtonIconAnimationRoutine.Run(
					this, 
					0.3f, 
					(progress01) => {
						m_ClearButtonIcon.color = Color.Lerp (fromColor, toColor, progress01);
					}, 
					() => {
						m_ClearButtonIcon.color = toColor;
						if (!canClear) {
							m_ClearButtonIcon.enabled = false;
						}
					}
				);
			}
		}
	}
}
