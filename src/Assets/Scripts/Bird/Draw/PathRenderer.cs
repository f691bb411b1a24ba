/*
 * Keeps one PathLine per drawn curve, in the order added, parented under this object. While
 * drawing, the newest line is reshaped through UpdateLastCurve and CompletePath reveals its end
 * marker. Index-based calls address lines by that same order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bird.Draw
{
    public class PathRenderer : MonoBehaviour
    {
        public float m_LinePadding;
        private List<PathLine> m_PathLines;
        public Color m_SelectedColor;
        public Color m_DeselectedColor;
        private Color m_Color;

        public Color Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;

                // Recolours every current line; lines added later still start in m_SelectedColor.
                foreach (PathLine pathLine in m_PathLines)
                {
                    pathLine.SetColor(m_Color);
                }
            }
        }

        private void Awake()
        {
            m_PathLines = new List<PathLine>();
            m_Color = m_SelectedColor;
        }

        public void AddCurve(BezierCurve curve)
        {
            AddPathLineForCurve(curve);
        }

        public void UpdateLastCurve(BezierCurve curve)
        {
            // Needs at least one added curve; on an empty list the index is -1 and the access
            // throws.
            PathLine pathLine = m_PathLines[m_PathLines.Count - 1];
            Vector3 initialCurveDirection = BezierCurve.DirectionAtStartOfCurve(curve);
            pathLine.AssetFaceDirection(initialCurveDirection);
            pathLine.StraightLineOverCurve(curve);
            pathLine.m_PathEnd.transform.position = curve.m_End;
        }

        public void ResetPath(bool animated = false)
        {
            DestroyAllPathLines(animated);
        }

        public void CompletePath()
        {
            PathLine pathLine = m_PathLines[m_PathLines.Count - 1];
            pathLine.MakePathEndVisible();
        }

        private void AddPathLineForCurve(BezierCurve curve)
        {
            PathLine pathLine = PathLine.Create(curve, m_SelectedColor, m_LinePadding);
            pathLine.transform.SetParent(this.transform);
            m_PathLines.Add(pathLine);
        }

        private void DestroyAllPathLines(bool animated)
        {
            foreach (PathLine pathLine in m_PathLines)
            {
                pathLine.DestroyPathLine(animated);
            }

            // The list is cleared at once even when animated; each line finishes its own fade and
            // then destroys itself.
            m_PathLines.Clear();
        }

        /// <summary>
        /// Recolours the lines without storing the colour, so the Color getter keeps its previous
        /// value.
        /// </summary>
        public void SetColor(Color color, bool animated = false)
        {
            foreach (PathLine pathLine in m_PathLines)
            {
                pathLine.SetColor(color);
            }
        }

        public void AnimateNoteTriggeredForPathLineAtIndex(int index)
        {
            PathLine pathLine = m_PathLines[index];
            pathLine.AnimateNoteTriggered();
        }
    }
}
