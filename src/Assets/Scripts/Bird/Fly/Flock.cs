/*
 * Spawns the birds into one shared array and steers them all by moving a single target transform
 * that each bird seeks. In Awake, a world rectangle is built from a camera viewport rect and
 * shifted by the flock's own position. Normalized target positions are mapped into that rectangle.
 * Birds are addressed by index so callers can turn each one's glow on or off.
 */
using UnityEngine;

namespace Bird.Fly {
    public class Flock : MonoBehaviour {
        
        [Header("Configuration")]
        public Vector3 m_SpawnPosition;
        public Vector3 m_SpawnVariance;
        public Transform m_Target;

        private Bird[] m_Birds;

        // Sizing
        [Header("Sizing")]
        public Rect m_ViewportRect;
        public Camera m_Camera;
        private Rect m_Rect;

        //
        // Mono
        //

        void Awake() {
            m_Rect = WELSAVAN.Utilities.RectUtility.ViewportRectToWorldRect(m_ViewportRect, m_Camera);
            // Shifts the viewport-derived rectangle by this object's position.
            m_Rect.center += (Vector2)transform.position;
        }

        //
        // Public
        //

        public void GenerateBirds(int numberOfBirds) {
            // The array is handed to every bird before it is filled. All birds share this
            // reference, so each slot filled below becomes visible to the whole flock.
            m_Birds = new Bird[ numberOfBirds ];
            for ( int i = 0; i < numberOfBirds; i++) {
                Bird bird = Bird.Create(m_Birds, m_Target);
                bird.transform.SetParent(transform, false);
                // Each axis is offset uniformly within plus or minus half the variance. For
                // example, a variance x of 2 gives −1 to 1.
                Vector3 variance = new Vector3((Random.value - 0.5f) * m_SpawnVariance.x,
                                                (Random.value - 0.5f) * m_SpawnVariance.y,
                                                (Random.value - 0.5f) * m_SpawnVariance.z);
                bird.transform.localPosition = m_SpawnPosition + variance;
                m_Birds[i] = bird;
            }
        }

        public void SetFlockTarget01(Vector2 position01) {
            // (0,0) maps to the rectangle's minimum corner and (1,1) to its maximum; (0.5,0.5) is
            // its center.
            Vector2 position = Rect.NormalizedToPoint(m_Rect, position01);
            MoveTargetTo(position);
        }

        public void ResetFlockTarget() {
            // Returns the target to the world origin in x and y; the target's z is kept.
            MoveTargetTo(Vector3.zero);
        }

        private void MoveTargetTo( Vector3 position) {
            // Keeps the target at its current depth, since the incoming points carry no meaningful
            // z.
            position.z = m_Target.position.z;
            m_Target.position = position;
        }

        public Bird BirdAtIndex(int index) {
            // An out-of-range index is logged and returns null instead of throwing.
            if ( index < 0 || index >= m_Birds.Length ) {
                Debug.LogError("Bird index out of bounds");
                return null;
            }

            return m_Birds[index];
        }

        public void SetBirdAtIndexEmitting(int index, bool emitting) {
            Bird bird = BirdAtIndex(index);
            bird.SetEmitting(emitting);
        }

        void OnDrawGizmos () {
            Gizmos.DrawWireSphere(m_SpawnPosition, 0.4f);

            Rect rectToDraw = m_Rect;
            // Outside play mode Awake has not run and m_Rect is unset, so the rectangle is
            // recomputed for drawing.
            if ( Application.isPlaying == false ) {
                rectToDraw = WELSAVAN.Utilities.RectUtility.ViewportRectToWorldRect(m_ViewportRect, m_Camera);
                rectToDraw.center += (Vector2)transform.position;
            }
            Gizmos.DrawWireCube(rectToDraw.center, rectToDraw.size);
        }

    }

}
