/*
 * Removes its own GameObject when an animation event calls AnimEnd.
 */
using UnityEngine;

public class EffectBeam2Way : MonoBehaviour
{

	void AnimEnd ()
	{
		Destroy (this.gameObject);
	}
}
