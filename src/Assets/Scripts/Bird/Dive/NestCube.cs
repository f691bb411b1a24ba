/*
 * Fades a mesh between m_Color and a transparent copy of it by writing the shader's "_Color"
 * through a MaterialPropertyBlock, so the renderer's shared material is not modified. Awake must
 * run before SetVisible because the block is created there.
 */
using UnityEngine;
using WELSAVAN.Utilities;

namespace Bird.Dive {
	
	public class NestCube : MonoBehaviour {
	
		public MeshRenderer m_Renderer;
		public Color m_Color;
		private MaterialPropertyBlock m_PropertyBlock;
		
		public AnimationData m_VisibilityAnimationData;
		private AnimationRoutine m_VisibilityAnimationRoutine = new AnimationRoutine();

		private void Awake() {
			m_PropertyBlock = new MaterialPropertyBlock();
		}

		public void SetVisible(bool visible, bool animated = true) {
			Color toColor = visible ? m_Color : ColorUtility.ColorWithAlpha(m_Color, 0f);
			if (animated) {
				Color fromColor = CurrentMeshColor;
				m_VisibilityAnimationRoutine.Run(
					this, 
					m_VisibilityAnimationData.m_Duration, 
					(progress01) => {
						float easedProgress = m_VisibilityAnimationData.m_Curve.Evaluate(progress01);
						CurrentMeshColor = Color.Lerp(fromColor, toColor, easedProgress);
					}, 
					() => {
						CurrentMeshColor = toColor;
					}
				);
			}
			else {
				CurrentMeshColor = toColor;
			}
		}

		/// <summary>
		/// Reads back from the block rather than from the material, so a fade starts from the last
		/// colour this component set.
		/// </summary>
		private Color CurrentMeshColor {
			get { return m_PropertyBlock.GetVector("_Color"); }
			set {
				m_PropertyBlock.SetColor("_Color", value);
				m_Renderer.SetPropertyBlock(m_PropertyBlock);
			}
		}
	}
}
