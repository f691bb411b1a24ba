using UnityEngine;

namespace Bird.Circle
{
public class BirdIntegrator : MonoBehaviour {
    /// <summary>
    /// Controls how our spring integrator steers toward the target. 
    /// 
    /// move from A to B: take the resulting movement, pick value, multiply that amount of value and 
    /// apply the force to the vector
    /// </summary>

	public Transform m_Target;
	public float m_MaximumVelocity = 100f;
	public float m_StoppingDistance = 1f;
	Vector3 m_Acceleration;
	Vector3 m_Velocity;
	Vector3 m_Position;
	
	public void SteerTowardsTarget( float timeStep )
	{
        // calculation of the distance between itself and the target, and then normalizes the vector dist = {3, 0, 4}
        var distance = m_Target.position - transform.position; 
        var direction = distance.normalized; //normalized will reduce the vector to magnitude of 1. i.e x,y,z.  = { 3, 0, 4} (mag = 5) normals vector is {0.6, 0, 0.8}
        var distanceMagnitude = distance.magnitude; // magnitude of a vector(x,y,z) = sqrt( x2 + y2 + z2)
        
        // calculation of the force which the object is pulled towards its target
        var stoppingSlowdown = Mathf.Min(distanceMagnitude, m_StoppingDistance) * m_MaximumVelocity / m_StoppingDistance; // slows the bird down as it comes close to the target
        // Subtracting the current velocity turns this into the change needed to reach the desired
        // velocity, so the bird eases in rather than overshooting forever.
        var steering = direction * stoppingSlowdown - m_Velocity; // The vector that we apply as force in our spring integrator. 
        
        // forcing the object to apply that force to itself
        ApplyForce( steering );
	}

	void ApplyForce( Vector3 force )
	{
        // where the object accelerates in the given direction every time it is applied.
		m_Acceleration += force; // taking the currently calculated acceleration and "adding a force to it"
	}

	public void Integrate( float timeStep )
	{
        // physics-related
		m_Velocity += m_Acceleration; 
		// Acceleration is added per call without timeStep; only the position step is scaled by
		// timeStep.
		m_Velocity = Vector3.ClampMagnitude( m_Velocity, m_MaximumVelocity );
		
		transform.position += m_Velocity * timeStep;
		// Reset so forces from one frame never carry into the next.
		m_Acceleration = Vector3.zero;
	}
}
}
