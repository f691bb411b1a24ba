/*
 * Drives one drawable bird. It keeps the bird's committed path and shows it through two path
 * renderers, one for the finished path and one for the live preview segment. When the path is
 * complete, it turns it into a note sequence for the bird's step sequencer. Each sequencer step
 * then moves the model along the path: the step starts or resumes the path follower and flashes
 * the matching path line. Step 0 resets colour, trail and follower for a new lap. A path is
 * expected to go through BeginPath, then UpdatePath calls, then CompletePath or CancelPath.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WELSAVAN.Stepp;

namespace Bird.Draw
{
	public class Bird : MonoBehaviour {

		// Path

		[Header ("Path")]
		private ContinuousBezierPath m_Path;

		/// <summary>
		/// True only once at least one curve has been committed; a fresh ContinuousBezierPath with
		/// just an origin still counts as no path.
		/// </summary>
		public bool HasPath {
			get {
				return m_Path != null && m_Path.Length > 0;
			}
		}

		public PathFollower m_PathFollower;
		public PathRenderer m_PathRenderer;
		public PathRenderer m_PathSegmentRenderer;

		[HideInInspector]
		public float m_PathSegmentDistance;

		private PathSegmentBoundary m_PathSegmentBoundary;

		// Audio

		[Header ("Audio")]
		public StepSequencer m_StepSequencer;

		public int BeatDenominator {
			get { return m_StepSequencer.NumberOfBeatsPerStep; }
			set {
				m_StepSequencer.NumberOfBeatsPerStep = value;

				// Changing the step length mid-curve would desync the follower from the sequencer,
				// so the model jumps ahead to the next curve. The modulo wraps to the first curve:
				// with 4 curves and current index 3, (3 + 1) % 4 gives 0.
				if (m_PathFollower.IsFollowingPath) {
					// If currently moving between two curves, needs to be moved to the start of the incoming curve.
					var curveIndex = (m_PathFollower.m_CurrentCurveIndex + 1) % m_Path.Length;
					var curve = m_Path.Curves [curveIndex];

					MoveToStartOfCurve (curve);
				}

				// Seconds per step is seconds per beat times beats per step. At 120 BPM with value
				// 2, (60 / 120) * 2 = 1 second. The follower then spends that long on each curve,
				// and the trail keeps the same length of history.
				var stepDuration = (60f / m_StepSequencer.BeatsPerMinute) * value;

				m_PathFollower.m_StepDuration = stepDuration;
				m_TrailRenderer.time = stepDuration;
			}
		}

		public MusicalSequenceGenerator m_MusicalSequenceGenerator;

		// Selection

		[Header ("Selection")]
		public AnimationData m_SelectionAnimationData;

		private bool m_Selected;
		private AnimationRoutine m_SelectionRoutine = new AnimationRoutine ();

		// Model

		[Header ("Model")]
		public GameObject m_ModelContainer;
		public MeshRenderer m_BirdModelRenderer;
		public MaterialPropertyBlock m_BirdMaterialPropertyBlock;
		public Color m_BirdSelectedColor;
		public Color m_BirdDeselectedColor;

		// Trail

		[Header ("Trail")]
		public TrailRenderer m_TrailRenderer;
		public Color m_TrailSelectedColor;
		public Color m_TrailDeselectedColor;

		// Fade

		[Header ("Fade")]
		public AnimationCurve m_FadeAnimationCurve;

		// Path Jump

		[Header ("Path Jump")]
		public AnimationData m_PathJumpAnimationData;
		public AnimationRoutine m_PathJumpAnimationRoutine = new AnimationRoutine ();

		// Scale

		[Header ("Scale")]
		public Transform m_ScaleTransform;
		public AnimationCurve m_PathEndScaleCurve;

		// Delegate

		public event Action<Bird, Int32> OnBirdAdvancedStep;
		
		/// <summary>
		/// Loads the prefab by its Resources name and offsets only the model container along z, so
		/// birds created with different offsets sit at slightly different depths without moving the
		/// bird's own transform.
		/// </summary>
		static public Bird Create(float zOffset) {
			var prefab = Resources.Load<Bird> ("Bird - Draw");
			var instantiatedBird = Instantiate (prefab);

			var containerPosition = instantiatedBird.m_ModelContainer.transform.position;
			containerPosition.z += zOffset;
			instantiatedBird.m_ModelContainer.transform.position = containerPosition;

			return instantiatedBird;
		}

		private void Awake() {
			ModelVisible = false;

			m_BirdMaterialPropertyBlock = new MaterialPropertyBlock ();
			// The block is seeded from the renderer's current values, so later colour writes
			// through BirdColor only change _Color and keep everything else the renderer already
			// had.
			m_BirdModelRenderer.GetPropertyBlock (m_BirdMaterialPropertyBlock);

			// The step event drives all movement, so this subscription is required for the bird to
			// follow its path; OnDestroy removes it.
			m_StepSequencer.OnAdvancedStep += OnStepSequencerAdvancedStep;
		}

		private void OnDestroy() {
			m_StepSequencer.OnAdvancedStep -= OnStepSequencerAdvancedStep;
		}

		// Path

		public void BeginPath(Vector3 origin) {
			// Stopping first stops the sequencer from firing steps against the path that is about
			// to be cleared.
			Stop ();

			m_Path = null;
			ResetStepSequencer ();
			ResetPathFollower (origin);

			m_PathRenderer.ResetPath (true);
			ModelVisible = false;
		}

		public void UpdatePath(ContinuousBezierPath path) {
			m_Path = path;
			// Only the newest curve is handed to the renderer, so this expects to be called once
			// per curve added to the path.
			m_PathRenderer.AddCurve (path.EndCurve);
		}

		public void CompletePath() {
			m_PathRenderer.CompletePath();

			// MusicalSequenceForPath returns null for an empty path, so this relies on the caller
			// completing only paths with at least one curve. One note is produced per curve, and
			// the sequencer gets exactly that many steps.
			var noteSequence = m_MusicalSequenceGenerator.MusicalSequenceForPath (m_Path);
			SetNoteSequence (noteSequence);

			Play ();
		}

		public void CancelPath() {
			m_Path = null;
			ModelVisible = false;
		}

		// Path Segment

		public void BeginPathSegment(Vector3 origin) {
			// A zero-length curve from origin to origin gives the preview renderer a last curve
			// that UpdatePathSegment can then overwrite.
			var curve = new BezierCurve (origin, origin);
			m_PathSegmentRenderer.AddCurve (curve);

			// Only one boundary exists at a time; any previous one is destroyed before a new one
			// is created at the new origin.
			if (m_PathSegmentBoundary) {
                m_PathSegmentBoundary.Destroy();
			}

			m_PathSegmentBoundary = PathSegmentBoundary.Create(origin, m_PathSegmentDistance);
		}

		public void UpdatePathSegment(BezierCurve curve) {
			m_PathSegmentRenderer.UpdateLastCurve (curve);
		}

		public void CompletePathSegment() {
			m_PathSegmentRenderer.ResetPath (false);

			// After a segment is committed, the preview restarts from the end of the committed
			// path so the next drag continues from there.
			BeginPathSegment (m_Path.EndPoint);
		}

		public void CancelPathSegment() {
			m_PathSegmentRenderer.ResetPath (false);
            m_PathSegmentBoundary.Destroy();
		}

		// Step Sequencer

		public void InitStepSequencer(Metronome metronome, SoundBank soundBank, int beatsPerStep) {
			m_StepSequencer.ShareMetronome (metronome);
			m_StepSequencer.SoundBank = soundBank;
			BeatDenominator = beatsPerStep;
		}

		private void ResetStepSequencer() {
			SteppUtility.RemoveAllNotes (m_StepSequencer);
		}

		private void SetNoteSequence(List<NoteIdentifier> noteSequence) {
			// Step count equals note count, so each step i plays note i and lines up with curve i
			// of the path.
			m_StepSequencer.NumberOfSteps = noteSequence.Count;

			for (var i = 0; i < noteSequence.Count; i++) {
				var noteIdentifier = noteSequence [i];
				m_StepSequencer.AddNoteAtStep ((NoteId)noteIdentifier, i);
			}
		}

		public void Play() {
			m_StepSequencer.Play ();
		}

		public void Stop() {
			m_StepSequencer.Stop ();
			ModelVisible = false;
		}

		private void OnStepSequencerAdvancedStep(StepSequencer stepSequencer, Int32 currentStep, int? previousStep) {
			// Step 0 starts a new lap, so colours and trail are reset and the follower restarts
			// from the first curve. On other steps the follower is only restarted, at the current
			// step's curve, if it is not already moving, for example after a path jump stopped it.
			if (currentStep == 0) {
				ResetBirdColor ();
				ResetTrailRenderer ();
				FollowCurrentPathFromIndex (0);
			} else if (!m_PathFollower.IsFollowingPath) {
				FollowCurrentPathFromIndex (currentStep);
			}

			m_PathRenderer.AnimateNoteTriggeredForPathLineAtIndex (currentStep);

			if (!ModelVisible) {
				ModelVisible = true;
			}

			if (OnBirdAdvancedStep != null) {
				OnBirdAdvancedStep (this, currentStep);
			}
		}

		// Music Generator

		public void InitMusicalSequenceGenerator(int octave) {
			m_MusicalSequenceGenerator.m_RootNote += octave * MusicalScale.OneOctave;
		}

		public void SetMusicalScale(MusicalScale musicalScale) {
			m_MusicalSequenceGenerator.m_MusicalScale = musicalScale;
		}

		// Path Follower

		private void FollowCurrentPathFromIndex (int index) {
			// Scale is reset because the previous lap, or a path jump, may have left the model
			// shrunk.
			m_ScaleTransform.localScale = Vector3.one;

			m_PathFollower.FollowPathFromIndex (m_Path, index, delegate (float progress01, int curveIndex) {
				// Only on the last curve does the model shrink and the trail thin out. If the end
				// curve evaluates to 0.25, scale becomes 0.75 and the trail width multiplier
				// becomes 0.75.
				if (curveIndex == m_Path.Length - 1) {
					var progress = m_PathEndScaleCurve.Evaluate(progress01);
					m_ScaleTransform.localScale = Vector3.LerpUnclamped(Vector3.one, Vector3.zero, progress);
					m_TrailRenderer.widthMultiplier = 1 - progress;
				}
			});
		}

		private void ResetPathFollower(Vector3 position) {
			m_PathFollower.Stop ();
			m_PathFollower.m_TargetTransform.position = position;
		}

		// Trail Renderer

		private void ResetTrailRenderer() {
			m_TrailRenderer.Clear ();
			m_TrailRenderer.widthMultiplier = 1;
			m_TrailRenderer.startColor = m_Selected ? m_TrailSelectedColor : m_TrailDeselectedColor;
		}

		// Animation

		private Color BirdColor {
			get {
				// The stored Vector4 converts to Color. Setting the colour must be followed by
				// SetPropertyBlock, or the renderer keeps its old values.
				return m_BirdMaterialPropertyBlock.GetVector ("_Color");
			}
			set {
				m_BirdMaterialPropertyBlock.SetColor ("_Color", value);
				m_BirdModelRenderer.SetPropertyBlock (m_BirdMaterialPropertyBlock);
			}
		}

		private void ResetBirdColor() {
			BirdColor = m_Selected ? m_BirdSelectedColor : m_BirdDeselectedColor;
		}

		// Selection

		public void SetSelected(Boolean selected) {
			m_Selected = selected;
			AnimateSelection (selected);
		}

		private void AnimateSelection(Boolean selected) {
			// Start colours are read from the live values, so a selection change made
			// mid-animation tweens on from wherever the last one stopped. The completion callback
			// then sets the exact targets.
			var fromPathColor = m_PathRenderer.Color;
			var toPathColor = selected ? m_PathRenderer.m_SelectedColor : m_PathRenderer.m_DeselectedColor;

			var fromBirdColor = BirdColor;
			var toBirdColor = selected ? m_BirdSelectedColor : m_BirdDeselectedColor;

			var fromTrailColor = m_TrailRenderer.startColor;
			var toTrailColor = selected ? m_TrailSelectedColor : m_TrailDeselectedColor;

			m_SelectionRoutine.Run (
				this,
				m_SelectionAnimationData.m_Duration,
				delegate(float progress01) {
					var progress = m_SelectionAnimationData.m_Curve.Evaluate(progress01);
					m_PathRenderer.Color = Color.Lerp(fromPathColor, toPathColor, progress);
					BirdColor = Color.Lerp(fromBirdColor, toBirdColor, progress);
					m_TrailRenderer.startColor = Color.Lerp(fromTrailColor, toTrailColor, progress);
				}, 
				delegate {
					m_PathRenderer.Color = toPathColor;
					BirdColor = toBirdColor;
					m_TrailRenderer.startColor = toTrailColor;
				}
			);
		}

		private Boolean ModelVisible {
			get { return m_ModelContainer.activeSelf; }
			set { m_ModelContainer.SetActive(value); }
		}

		// Path Jump

		private void MoveToStartOfCurve(BezierCurve curve) {
			// The follower is stopped so the step handler will restart it at the current step once
			// the jump has hidden the model.
			m_PathFollower.Stop ();

			var fromScale = Vector3.one;
			var toScale = Vector3.zero;
			var align = true;

			m_PathJumpAnimationRoutine.Run (
				this,
				m_PathJumpAnimationData.m_Duration,
				delegate(float progress01) {
					var progress = m_PathJumpAnimationData.m_Curve.Evaluate(progress01);
					m_ScaleTransform.localScale = Vector3.LerpUnclamped(fromScale, toScale, progress);

					// Halfway through the shrink, the model is moved once to the target curve's
					// start and the trail is cleared, so no trail line streaks across the jump.
					// The align flag keeps this from repeating on later frames. At the end, scale
					// is restored to one.
					if (progress01 >= 0.5f && align) {
						m_PathFollower.AlignToStartOfCurve(curve);
						m_TrailRenderer.Clear();

						align = false;
					}
				},
				delegate {
					m_ScaleTransform.localScale = fromScale;
				}
			);
		}
	}
}
