/*
 * Component whose Awake is empty, so it does nothing at runtime.
 */
using UnityEngine;

namespace Bird
{
public class AudioSessionController : MonoBehaviour {
    void Awake()
	{
    }
}
}
