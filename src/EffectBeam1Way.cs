/*
 * Destroys its own GameObject when an animation event calls AnimEnd.
 */
using UnityEngine;

public class EffectBeam1Way : MonoBehaviour
{

	void AnimEnd ()
	{
		Destroy (this.gameObject);
	}
}
