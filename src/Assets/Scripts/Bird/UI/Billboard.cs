using UnityEngine;

namespace Bird
{
public class Billboard : MonoBehaviour {
	
	private Transform m_Target;

	void Awake ()
	{
        /*
        Billboard effect refers to rotating an object to directly face the camera at all times.
        */

        m_Target = Camera.main.transform;
	}
	
	void Update () 
	{
        // checking if the camera is null
		if (m_Target != null) {
            // this object will mirror the targets (camera) rotation 
			transform.rotation = m_Target.rotation;
		} 
	}
}
}
