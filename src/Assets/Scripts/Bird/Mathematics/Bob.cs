using UnityEngine;

namespace Bird
{
public class Bob : MonoBehaviour {
    
    /// <summary>
    /// This script moves the 3-D object in the sine function pattern. The amplitude represents the 
    /// height (peak) of the sine wave, and offset sets the starting point.
    /// 
    /// You can access the GameObject holding this component through the gameObject variable. 
    /// Similarly, you can access the transform of the game object through transform. https://docs.unity3d.com/ScriptReference/Component.html
    /// </summary>

    public float m_Amplitude; 
    /// <summary>
    /// The start phase is picked once per instance between these bounds. Differing bounds keep
    /// several objects out of step.
    /// </summary>
    public float m_OffsetRadiansMin;
    public float m_OffsetRadiansMax;
    private float m_Theta;
    /// <summary>
    /// This is in radians per second. For example, 6.283 gives one full bob per second.
    /// </summary>
    public float m_ThetaIncrementPerSecond = 1; //number that adds up during the simulation

    void Awake ()
	{
        m_Theta = Random.Range(m_OffsetRadiansMin, m_OffsetRadiansMax); // selects a random float from within the given range

	}

	void Update () 
	{
        float yValue = Mathf.Sin(m_Theta) * m_Amplitude; // represents the Sine wave, and moves the object up and down
		Vector3 localPosition = transform.localPosition;
        // Only y is overwritten, so the object moves between -amplitude and +amplitude around
        // local y = 0.
        localPosition.y = yValue;
		transform.localPosition = localPosition; 

        // increments
        m_Theta += Time.deltaTime * m_ThetaIncrementPerSecond;
    }
}
}
