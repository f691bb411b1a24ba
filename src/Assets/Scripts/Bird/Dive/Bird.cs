/*
 * A visual bird that trails an Actor's position. It is built from a Resources prefab and later
 * shrunk away before its GameObject is removed. Use Create rather than adding the component
 * directly, because Init sets the Actor that Update reads every frame. Destroy starts a scale-down
 * animation and deletes the object only when that animation completes.
 */
using UnityEngine;

namespace Bird.Dive
{
	public class Bird : MonoBehaviour
	{
        public float m_FollowSpeed = 7f;

        public AnimationData m_DestroyAnimationData;

        AnimationRoutine m_DestroyRoutine = new AnimationRoutine();

        Actor m_Actor;
        public Actor Actor
        {
            get
            {
                return m_Actor;
            }
        }

		public static Bird Create(Actor actor)
		{
			Bird prefab = Resources.Load<Bird>("Bird - Dive");
			Bird instance = GameObject.Instantiate<Bird>(prefab);

			instance.Init(actor);

			return instance;
		}

		void Init(Actor actor)
		{
			m_Actor = actor;
			transform.position = m_Actor.Position;
		}

		void Update()
		{
            // Lerping by deltaTime times follow speed covers a fixed share of the remaining gap
            // each frame, so the bird eases toward the actor. At 60 fps with speed 7, t is about
            // 0.117. At very low frame rates t passes 1, and Lerp clamps it so the bird snaps onto
            // the actor.
            transform.position = Vector3.Lerp(transform.position, m_Actor.Position, Time.deltaTime * m_FollowSpeed);
		}

		public void Destroy()
		{
			// The current scale is captured before the routine starts, so the shrink runs from
			// whatever scale the bird has now down to zero, shaped by the curve.
			Vector3 fromScale = transform.localScale;
			Vector3 toScale = Vector3.zero;

			m_DestroyRoutine.Run(this, m_DestroyAnimationData.m_Duration, delegate(float progress01) {

				float scaleProgress01 = m_DestroyAnimationData.m_Curve.Evaluate(progress01);

				transform.localScale = Vector3.Lerp(fromScale, toScale, scaleProgress01);

			}, delegate() {

				GameObject.Destroy(gameObject);

			});
		}
	}
}
