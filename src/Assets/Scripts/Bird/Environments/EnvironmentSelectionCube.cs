/*
 * Turns a transform to a fixed angle per index, either at once or through a coroutine that eases
 * the rotation over the configured duration. TransitionToRotationAtIndex builds the target
 * rotation from the index. TransitionToRotation cancels any running transition and then chooses
 * between an instant or an animated change. Both paths end in ApplyRotation, which writes the
 * transform's world rotation.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Bird
{
    public class EnvironmentSelectionCube : MonoBehaviour
    {
        [Header("Rotation")]
        public Transform m_RotationTransform;
        public Vector3 m_RotationAxis;
        public float m_RotationDegreesPerIndex;

        [Header("Transition")]
        public AnimationData m_TransitionData;
        
        private System.Collections.IEnumerator m_TransitionRoutine;

        public void TransitionToRotationAtIndex(int index, bool animated = true)
        {
            // The angle is absolute, not added to the current rotation: with 90 degrees per index,
            // index 2 always means 180 degrees about m_RotationAxis.
            float degrees = m_RotationDegreesPerIndex * index;
            Quaternion rotation = Quaternion.AngleAxis(degrees, m_RotationAxis); 
            TransitionToRotation(rotation, animated);
        }

        private void TransitionToRotation(Quaternion newRotation, bool animated = true)
        {
            // Stopping the previous coroutine keeps two transitions from writing the same
            // transform on alternate frames.
            if (m_TransitionRoutine != null)
            {
                StopCoroutine(m_TransitionRoutine);
                m_TransitionRoutine = null;
            }
            
            if (animated)
            {
                m_TransitionRoutine = TransitionToRotationRoutine(newRotation);
                StartCoroutine(m_TransitionRoutine);
            }
            else
            {
                ApplyRotation(newRotation);
            }
        }

        private System.Collections.IEnumerator TransitionToRotationRoutine(Quaternion newRotation)
        {
            // Starts from whatever rotation the transform holds now, so an interrupted transition
            // continues from its midway pose.
            Quaternion fromRotation = m_RotationTransform.rotation;
            Quaternion toRotation = newRotation;

            float elapsedTime = 0;
            float duration = m_TransitionData.m_Duration;

            while (elapsedTime <= duration)
            {
                float progress01 = elapsedTime / duration;
                float easedProgress = m_TransitionData.m_Curve.Evaluate(progress01);

                // Unclamped slerp lets a curve that dips below 0 or rises above 1 swing past the
                // start or the target.
                Quaternion nextRotation = Quaternion.SlerpUnclamped(fromRotation, toRotation, easedProgress);
                ApplyRotation(nextRotation);
                
                yield return null;

                elapsedTime += Time.deltaTime;
            }
            
            // In case we ended up overshooting/undershooting the targeted rotation
            ApplyRotation(toRotation);
        }
        
        private void ApplyRotation(Quaternion newRotation)
        {
            m_RotationTransform.rotation = newRotation;
        }
    }
}
