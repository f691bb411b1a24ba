/*
 * Declares an empty Bird.Formation component with no fields or methods.
 */
using UnityEngine;

namespace Bird.Formation
{
	public class FormationController : MonoBehaviour
	{
	}
}
