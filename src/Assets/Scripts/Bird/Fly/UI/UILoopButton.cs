/*
 * Drives one AudioLoopController through the states Empty, Primed, Capturing and Filled, and
 * animates the button's images to match. Setting State carries out the work of entering that
 * state. Priming registers with the audio controller, capturing starts recording and a pulse,
 * filling stops all notes and turns the main synth back on, and emptying cancels and clears the
 * loop. A press moves Empty to Primed and any other state back to Empty. Capturing is entered
 * through StartCapture, and Filled comes from the loop controller's callback and is applied in the
 * next Update. Init must run first, because the state setter uses the audio controller it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.Loopa;
using WELSAVAN.Utilities;

namespace Bird.Fly
{
	
	public class UILoopButton : MonoBehaviour, IAudioLoopControllerResponder
	{
		#pragma warning disable 0649

		[HideInInspector]
		public AudioController m_AudioController;
		[HideInInspector]
		public FlyController m_FlyController;
		public AudioLoopController m_AudioLoopController;

		private UILoopButtonState m_State;
		/// <summary>
		/// Holds a pending state from the capture callback until Update applies it. Null means
		/// nothing is pending.
		/// </summary>
		private UILoopButtonState? m_StateToBeAppliedOnMainThread = null;

		[Header("State Transition")]
		public AnimationData m_StateTransitionData;

		[Header("Button")]
		public Button m_Button;

		[Header("Center Glow")]
		public Image m_CenterGlowImage;
		public Color m_CenterGlowImageColor;

		[Header("Border Line")]
		public Image m_BorderLine;
		public Color m_BorderLineColor;

		[Header("Progress Image")]
		public Image m_ProgressImage;
		public Color m_ProgressImageColor;

		[Header("Pulse Animation")]
		public Transform m_PulseAnimationTarget;
		public Vector3 m_PulseMaximumScale;
		public AnimationData m_PulseAnimationData;

		public IUILoopButtonResponder m_Responder;

		private AnimationRoutine m_CenterGlowAnimationRoutine = new AnimationRoutine();
		private AnimationRoutine m_BorderLineAnimationRoutine = new AnimationRoutine();
		private AnimationRoutine m_ProgressImageAnimationRoutine = new AnimationRoutine();
		private AnimationRoutine m_PulseAnimationRoutine = new AnimationRoutine();

		#pragma warning restore 0649

		public UILoopButtonState State
		{
			get { return m_State; }
			private set
			{
				m_State = value;
				switch (m_State)
				{
					case UILoopButtonState.Empty:
						// The capture is cancelled only if this button is the active loop, so
						// emptying one button leaves another button's capture alone.
						if (m_AudioController.ActiveLoop == this)
						{
							m_AudioController.CancelLoopCapture();
						}
						// Any capture still running is stopped before the loop is cleared.
						if (m_AudioLoopController.m_Loop.IsCapturing)
						{
							m_AudioLoopController.StopCapturingLoop();
						}
						m_AudioLoopController.ClearLoop();
						SetProgressImageVisible(false);
						SetCenterGlowVisible(false);
						SetBorderLineVisible(false);
						StopPulseAnimation();
						break;
					case UILoopButtonState.Primed:
						m_AudioController.PrimeLoopCapture(this, m_AudioLoopController);
						SetProgressImageVisible(true);
						SetBorderLineVisible(true);
						break;
					case UILoopButtonState.Capturing:
						m_AudioLoopController.CaptureLoop();
						StartPulseAnimation();
						break;
					case UILoopButtonState.Filled:
						// This silences held notes before the main synth is turned back on.
						m_AudioController.NoteOffAll(force: true);
						m_AudioController.ActivateMainSynth();
						SetCenterGlowVisible(true);
						SetBorderLineVisible(false);
						StopPulseAnimation();
						// The responder hears about Filled only from here. Presses are reported
						// separately in OnPressed.
						if (m_Responder != null)
						{
							m_Responder.OnEnterFilledState();
						}
						break;
				}
			}
		}

		public void Init(AudioController audioController)
		{
			m_AudioController = audioController;
			// The loop's length and the synth it records from both come from the audio controller.
			m_AudioLoopController.Init(m_AudioController.m_LoopDuration, m_AudioController.m_MainSynth);
			// Makes this button receive the loop controller's capture and playback callbacks.
			m_AudioLoopController.m_Responder = this;

			// Images are hidden at once, without a fade, so the button starts out blank.
			SetProgressImageVisible(false, false);
			SetCenterGlowVisible(false, false);
			SetBorderLineVisible(false, false);
		}

		public void Update()
		{
			if (m_StateToBeAppliedOnMainThread.HasValue)
			{
				// Going through the property runs the Filled work here, in Update.
				State = m_StateToBeAppliedOnMainThread.Value;
				m_StateToBeAppliedOnMainThread = null;
			}

			// While the loop plays or captures, the fill shows the loop time from 0 to 1.
			// Otherwise it shows 0.
			float progress01 = (m_AudioLoopController.m_Loop.IsPlaying || m_AudioLoopController.m_Loop.IsCapturing) ? m_AudioLoopController.m_Loop.Time01 : 0f;
			m_ProgressImage.fillAmount = progress01;
		}

		public void StartCapture()
		{
			// The current state is not checked, so the caller decides when capture may start.
			State = UILoopButtonState.Capturing;
		}

		public void CaptureNoteOnForBird(int birdIndex)
		{
			// This and the two methods below pass capture requests straight to the loop
			// controller.
			m_AudioLoopController.CaptureNoteOnForBird(birdIndex);
		}

		public void CaptureNoteOffForBird(int birdIndex)
		{
			m_AudioLoopController.CaptureNoteOffForBird(birdIndex);
		}

		public void CaptureNoteOffForBirdAtTime(int birdIndex, float time01)
		{
			m_AudioLoopController.CaptureNoteOffForBirdAtTime(birdIndex, time01);
		}

		public void OnPressed()
		{
			// Every state except Empty goes back to Empty, so a second press cancels priming, an
			// ongoing capture or a filled loop.
			switch (m_State)
			{
				case UILoopButtonState.Empty:
					State = UILoopButtonState.Primed;
					break;
				case UILoopButtonState.Primed:
					State = UILoopButtonState.Empty;
					break;
				case UILoopButtonState.Capturing:
					State = UILoopButtonState.Empty;
					break;
				case UILoopButtonState.Filled:
					State = UILoopButtonState.Empty;
					break;
			}
			// The responder is called after the state change, so it sees the new State.
			if (m_Responder != null)
			{
				m_Responder.OnLoopButtonPressed(this);
			}
		}

		#region IAudioLoopControllerResponder

		public void au_OnAudioLoopCaptured()
		{
			// we can't apply the state here as this gets called on the audio thread
			m_StateToBeAppliedOnMainThread = UILoopButtonState.Filled;
		}

		public void OnAudioLoopPlaybackEvent(AudioLoopCaptureEvent capturedEvent)
		{
			// Playback events are sent on to the audio controller.
			m_AudioController.RaiseLoopPlaybackEvent(capturedEvent);
		}

		#endregion // IAudioLoopControllerResponder

		private void StartPulseAnimation()
		{
			// There are eight pulses over one loop. For example, progress 0.3 gives 2.4, and
			// Repeat leaves 0.4 into the third pulse.
			int pulses = 8;
			Vector3 defaultScale = Vector3.one;
			Vector3 maxScale = m_PulseMaximumScale;

			// This writes the loop duration into the shared AnimationData, so one run of the
			// animation lasts exactly one loop.
			m_PulseAnimationData.m_Duration = m_AudioController.m_LoopDuration;
			m_PulseAnimationRoutine.Run(this, m_PulseAnimationData.m_Duration,
				(progress01) => 
				{
					float subAnimationProgress01 = Mathf.Repeat(progress01 * pulses, 1f);
					float curveValue = m_PulseAnimationData.m_Curve.Evaluate(subAnimationProgress01);
					m_PulseAnimationTarget.localScale = Vector3.LerpUnclamped(defaultScale, maxScale, curveValue);
				},
				() =>
				{
					// When the run finishes, the target goes back to its normal scale.
					m_PulseAnimationTarget.localScale = defaultScale;
				});
		}

		private void StopPulseAnimation()
		{
			m_PulseAnimationRoutine.Stop();
		}

		private void SetCenterGlowVisible(bool visible, bool animated = true)
		{
			SetImageVisible(visible, animated, m_CenterGlowImage, m_CenterGlowImageColor, m_CenterGlowAnimationRoutine);
		}

		private void SetBorderLineVisible(bool visible, bool animated = true)
		{
			SetImageVisible(visible, animated, m_BorderLine, m_BorderLineColor, m_BorderLineAnimationRoutine);
		}

		private void SetProgressImageVisible(bool visible, bool animated = true)
		{
			SetImageVisible(visible, animated, m_ProgressImage, m_ProgressImageColor, m_ProgressImageAnimationRoutine);
		}

		private void SetImageVisible(bool visible, bool animated, Image image, Color color, AnimationRoutine routine)
		{
			Color fromColor = image.color;
			// Hiding fades the set color's alpha to 0 and keeps its RGB, so the fade does not
			// shift hue.
			Color toColor = visible ? color : color.ColorWithAlpha(0f);

			if (visible)
			{
				image.enabled = true;
			}
			
			if (animated)
			{
				routine.Run(this, m_StateTransitionData.m_Duration, 
					(progress01) =>
					{
						float curveValue = m_StateTransitionData.m_Curve.Evaluate(progress01);
						// Color.Lerp clamps, so curve overshoot cannot push the color past either
						// end.
						image.color = Color.Lerp(fromColor, toColor, curveValue);
					},
					() =>
					{
						image.color = toColor;
						if (!visible)
						{
							// The image is disabled only after its fade-out has finished.
							image.enabled = false;
						}
					});
			}
			else
			{
				image.color = toColor;
				if (!visible)
				{
					image.enabled = false;
				}
			}
		}
	}
}
