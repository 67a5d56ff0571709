/*
 * Tracks whether this trigger is touching a collider on a layer in edgeMask, and stores that
 * collider's object while contact lasts.
 */
using UnityEngine;

public class JumpOutOfWaterChecker : MonoBehaviour
{
	public bool isCloseToEdge;
	public LayerMask edgeMask;
	public GameObject edge;

	void OnTriggerStay(Collider other)
	{
		// Layer-bit test: layer 8 gives 1 << 8 = 256, which is nonzero only if edgeMask includes
		// layer 8.
		if (((1 << other.transform.gameObject.layer) & edgeMask) != 0)
		{
			isCloseToEdge = true;
			edge = other.gameObject;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (((1 << other.transform.gameObject.layer) & edgeMask) != 0)
		{
			isCloseToEdge = false;
			edge = null;
		}
	}
}
