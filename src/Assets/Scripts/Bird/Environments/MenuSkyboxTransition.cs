/*
 * Animates float properties of a skybox material toward a target blend value and a per-index
 * offset. The start values are read from the material at call time, and each step's eased progress
 * drives both lerps. A boundary smoothing value is derived from the current blend, and the
 * completion delegate writes the exact blend and offset targets.
 */
using UnityEngine;

namespace Bird
{
    public class MenuSkyboxTransition : MonoBehaviour
    {
        private const string kOffsetPropertyName = "_Offset";
        private const string kInterpolationPropertyName = "_Interpolation";
        private const string kBoundarySmoothingMultiplierPropertyName = "_BoundarySmoothingMultiplier";

        public Material m_SkyboxMaterial; 
        public AnimationData m_TransitionData;
        
        private AnimationRoutine m_TransitionRoutine = new AnimationRoutine();
        /// <summary>
        /// One offset per selectable index, so the index passed in must be 0, 1 or 2.
        /// </summary>
        private float[] m_Offsets = new float[]{0.05f, 0.16f, 0.05f};
        
        public void TransitionSkyboxToTarget01(float target01, int index, bool animated = true)
        {
            float toInterpolation = target01;
            float toOffset = m_Offsets[index];
            
            if (animated)
            {
                
                // Reading the current material values rather than cached ones lets a new
                // transition start from wherever an interrupted one left the material.
                float fromInterpolation = m_SkyboxMaterial.GetFloat(kInterpolationPropertyName);
                float fromOffset = m_SkyboxMaterial.GetFloat(kOffsetPropertyName);
                
                m_TransitionRoutine.Run(this, m_TransitionData.m_Duration, delegate(float progress01)
                {
                    float easedProgress = m_TransitionData.m_Curve.Evaluate(progress01);

                    float interpolation = Mathf.Lerp(fromInterpolation, toInterpolation, easedProgress);
                    m_SkyboxMaterial.SetFloat(kInterpolationPropertyName, interpolation);
                    
                    // Repeat maps each half of the 0..1 range onto 0..1, and sin(x * pi) then
                    // peaks in the middle of each half. Interpolation 0.25 gives 0.5 and a
                    // multiplier of 1, while 0, 0.5 and 1 give 0.
                    float hardnessMultiplier = Mathf.Repeat(interpolation, 0.5f) * 2f;
                    float boundarySmoothingMultiplier = Mathf.Lerp(0,1, Mathf.Sin(hardnessMultiplier * Mathf.PI));
                    m_SkyboxMaterial.SetFloat(kBoundarySmoothingMultiplierPropertyName, boundarySmoothingMultiplier);

                    float offset = Mathf.Lerp(fromOffset, toOffset, easedProgress);
                    m_SkyboxMaterial.SetFloat(kOffsetPropertyName, offset);
                    
                }, delegate
                {
                    m_SkyboxMaterial.SetFloat(kInterpolationPropertyName, toInterpolation);
                    m_SkyboxMaterial.SetFloat(kOffsetPropertyName, toOffset);
                });
            }
            else
            {
                m_SkyboxMaterial.SetFloat(kInterpolationPropertyName, toInterpolation);
                m_SkyboxMaterial.SetFloat(kOffsetPropertyName, toOffset);
            }
        }
    }
}
