using UnityEngine;
using Random = UnityEngine.Random;

namespace Bird
{
public class Rotate : MonoBehaviour {
    /// <summary>
    /// Enables the game object to rotate in a direction at a specific speed.
    /// 
    /// You can access the GameObject holding this component through the gameObject variable. 
    /// Similarly, you can access the transform of the game object through transform.
    /// 
    /// https://docs.unity3d.com/ScriptReference/Component.html
    /// </summary>

    public Vector3 m_Direction;
    public float m_Speed;
    public float m_SpeedVariance;
    [Range(0f, 360f)]
    public float m_InitialRotationRange; //sets the rotation of the line so that it wont displayed in one direction only. 
    // it rotates the line a given # from 0-360

    void Awake ()
	{
        if (this.enabled)
        {
            // Only an enabled component gets a random start angle; m_Direction is scaled by up to
            // m_InitialRotationRange degrees.
            transform.Rotate(m_Direction * Random.Range(0f, m_InitialRotationRange));
        }

	}

	void Update () 
	{
        //  % of randomness 
		float speed = m_Speed + Random.Range(-m_SpeedVariance, m_SpeedVariance); 
        // The speed is redrawn every frame within ±m_SpeedVariance; deltaTime makes m_Speed
        // degrees per second, e.g. 90 gives a quarter turn a second.
        transform.Rotate(m_Direction * speed * Time.deltaTime);

	}
}

}
