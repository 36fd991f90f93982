/*
 * Destroys its own GameObject once an animation event invokes AnimEnd.
 */
using UnityEngine;

public class EffectImpact : MonoBehaviour
{
	
	void AnimEnd ()
	{
		Destroy (this.gameObject);
	}
}
