/*
 * Moves one bird of a flock with Reynolds-style steering. Each frame, separation, cohesion,
 * alignment and seek forces are accumulated into the Integrator and then integrated into a
 * position change. Every force is the desired velocity minus the current velocity, clamped to the
 * steering limit and scaled by a 0–1 strength; a strength of zero skips that force. Neighbours
 * come from a flock array shared by all birds, and distances are compared in squared form. A
 * retain count decides whether the bird shows its trail and glow, so overlapping on/off requests
 * balance out.
 */
using UnityEngine;

namespace Bird.Fly {
    public class Bird : MonoBehaviour {

        // Steering
        [Header("Steering")]
        public float m_MaximumSteeringMagnitude;
        /// <summary>
        /// Holds this bird's velocity; other birds read it for alignment.
        /// </summary>
        public Integrator m_Integrator;

        // Flocking
        [Header("Flocking")]
        public float m_NeighborVisibilityDistanceSquared;
        public float m_DesiredSeparationDistanceSquared;
        [Range(0,1)]
        public float m_SeparationStrength;
        [Range(0,1)]
        public float m_CohesionStrength;
        [Range(0,1)]
        public float m_AlignmentStrength;

        /// <summary>
        /// The same array reference is shared by the whole flock and includes this bird, which each
        /// neighbour loop skips.
        /// </summary>
        private Bird[] m_Flock;

        // Seeking
        [Header("Seeking")]
        [Range(0,1)]
        public float m_SeekStrength;
        public float m_StoppingDistanceSquared;

        private Transform m_SeekTarget;

        // Debug
        [Header("Debug")]
        public bool m_ShowGizmos;
        
        // Glow
        [Header("Glow")]
        public SpriteRenderer m_GlowRenderer;
        public Color m_GlowColor;
        public AnimationData m_GlowAnimationData;
        private AnimationRoutine m_GlowRoutine = new AnimationRoutine();

        // Trail
        [Header("Trail")]
        public TrailRenderer m_TrailRenderer;

        // Emitting
        private int m_EmitRetainCount;
        
        //
        // Public
        // 

        public static Bird Create(Bird[] flock, Transform seekTarget) { 
            // The prefab is loaded from Resources by name on every call.
            Bird birdPrefab = Resources.Load<Bird>("Bird - Fly");
            Bird bird = Instantiate(birdPrefab);
            bird.m_Flock = flock;
            bird.m_SeekTarget = seekTarget;

            return bird;
        }

        //
        // Mono
        // 

        void Awake() {
            // With the count at 0, clamping keeps it at 0, so the trail and glow start hidden with
            // no fade.
            SetEmitting(false, false);
        }

        void Update() {
            float deltaTime = Time.deltaTime;

            // Separation
            if ( m_SeparationStrength > 0 ) {
                Vector3 separationForce = CalculateSeparationForce();
                m_Integrator.ApplyForce(separationForce);
            }

            // Cohesion
            if ( m_CohesionStrength > 0 ) {
                Vector3 cohesionForce = CalculateCohesionForce();
                m_Integrator.ApplyForce(cohesionForce);
            }

            // Alignment
            if ( m_AlignmentStrength > 0 ) {
                Vector3 alignmentForce = CalculateAlignmentForce();
                m_Integrator.ApplyForce(alignmentForce);
            }
            
            // Seek
            if ( m_SeekStrength > 0 ) {
                Vector3 seekForce = CalculateSeekForce();
                m_Integrator.ApplyForce(seekForce);
            }

            // Must follow all ApplyForce calls, because Integrate consumes the accumulated
            // acceleration and then clears it.
            m_Integrator.Integrate(deltaTime);
        }

        private Vector3 CalculateSeparationForce() {
            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach ( Bird flockBird in m_Flock ) {
                if ( flockBird.Equals(this) == false ) {
                    Vector3 diff = transform.position - flockBird.transform.position;
                    if ( diff.sqrMagnitude < m_DesiredSeparationDistanceSquared ) {
                        // Each close neighbour adds a unit vector pointing away from it, whatever
                        // its distance, so near and far intruders weigh the same.
                        sum += diff.normalized;
                        count++;
                    }
                }
            }

            if ( count > 0 ) {
                sum /= count;
                // The average away-direction scaled to top speed. For example, neighbours directly
                // left and right cancel to zero, and the steering then only brakes the current
                // velocity.
                Vector3 desired = sum * m_Integrator.m_MaximumVelocity;
                Vector3 reynoldsSteering = desired - m_Integrator.Velocity;
                // The clamp limits how sharply the bird can turn; the strength then scales that
                // limited force.
                reynoldsSteering = Vector3.ClampMagnitude(reynoldsSteering, m_MaximumSteeringMagnitude) * m_SeparationStrength;
                return reynoldsSteering;
            }
            return Vector3.zero;
        }

        private Vector3 CalculateCohesionForce() {
            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach ( Bird flockBird in m_Flock ) {

                if ( flockBird.Equals(this) == false ) {
                    float distanceSquared = (flockBird.transform.position - transform.position).sqrMagnitude;
                    if ( distanceSquared < m_NeighborVisibilityDistanceSquared ) {
                        sum += flockBird.transform.position;
                        count++;
                    }
                }
            }

            if ( count > 0 ) {
                sum /= count;
                // Aims at the neighbours' centroid at full speed, whatever the distance to it.
                Vector3 desired = (sum - transform.position).normalized * m_Integrator.m_MaximumVelocity;
                Vector3 reynoldsSteering = desired - m_Integrator.Velocity;
                reynoldsSteering = Vector3.ClampMagnitude(reynoldsSteering, m_MaximumSteeringMagnitude) * m_CohesionStrength;
                return reynoldsSteering;
            }
            return Vector3.zero;
        }

        private Vector3 CalculateAlignmentForce() {
            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach ( Bird flockBird in m_Flock ) {
                if ( flockBird.Equals(this) == false ) {
                    if ( (transform.position - flockBird.transform.position).sqrMagnitude < m_NeighborVisibilityDistanceSquared ) {
                        sum += flockBird.m_Integrator.Velocity;
                        count++;
                    }
                }
            }

            if ( count > 0 ) {
                sum /= count;
                // The neighbours' average velocity, multiplied by the maximum velocity.
                Vector3 desired = sum * m_Integrator.m_MaximumVelocity;
                Vector3 reynoldsSteering = desired - m_Integrator.Velocity;
                reynoldsSteering = Vector3.ClampMagnitude(reynoldsSteering, m_MaximumSteeringMagnitude) * m_AlignmentStrength;
                return reynoldsSteering;
            }
            return Vector3.zero;
        }

        private Vector3 CalculateSeekForce() {
            Vector3 diff = m_SeekTarget.position - transform.position;
            float distance = diff.magnitude;
 
            // Slows linearly inside m_StoppingDistanceSquared. For example, with that value 4, max
            // velocity 10 and distance 2, speed is 2·10/4 = 5; at distance 4 or more it is 10.
            float speed = Mathf.Min(distance, m_StoppingDistanceSquared) * m_Integrator.m_MaximumVelocity / m_StoppingDistanceSquared;
            Vector3 desired = diff.normalized * speed;
            Vector3 seekSteering = desired - m_Integrator.Velocity;
            seekSteering = Vector3.ClampMagnitude(seekSteering, m_MaximumSteeringMagnitude) * m_SeekStrength;
            return seekSteering;
        }

        public void SetEmitting(bool emitting, bool animated = true) {
            // Each true adds one and each false removes one, never below zero. For example, true,
            // true, false leaves 1, so the bird keeps emitting.
            m_EmitRetainCount = Mathf.Max(m_EmitRetainCount + ( emitting ? 1 : -1 ), 0);
            bool isEmitting = m_EmitRetainCount > 0;
            
            // Trail
            m_TrailRenderer.enabled = isEmitting;

            // Glow
            Color fromColor = m_GlowRenderer.color;
            Color toColor = isEmitting
                                ? m_GlowColor
                                : WELSAVAN.Utilities.ColorUtility.ColorWithAlpha(m_GlowColor, 0f);

            if ( isEmitting ) {
                // Enabled before fading in so the fade is visible. When turning off, the renderer
                // is disabled only once the fade-out completes.
                m_GlowRenderer.enabled = true;
            }

            if ( animated ) {
                m_GlowRoutine.Run(this, m_GlowAnimationData.m_Duration, (float progress01) => {
                    float amount = m_GlowAnimationData.m_Curve.Evaluate(progress01);
                    m_GlowRenderer.color = Color.Lerp(fromColor, toColor, amount);
                }, () => {
                    // The completion callback sets the exact target color, whatever the curve's
                    // last value.
                    m_GlowRenderer.color = toColor;

                    if ( isEmitting == false ) {
                        m_GlowRenderer.enabled = false;
                    }
                });
            } else {
                m_GlowRenderer.color = toColor;
                m_GlowRenderer.enabled = isEmitting;
            }
        }

        void OnDrawGizmosSelected() {
            if ( m_ShowGizmos ) {
                Gizmos.color = Color.blue;
                // Radii are the square roots of the squared settings, showing the separation and
                // visibility distances.
                Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_DesiredSeparationDistanceSquared));

                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_NeighborVisibilityDistanceSquared));
            }
        }
        
    }
}
