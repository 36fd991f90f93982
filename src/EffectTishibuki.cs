using UnityEngine;
using SylaRiaFramework;

public class EffectTishibuki : MonoBehaviour
{
	private static int tishibukiCnt = 0;

	// Use this for initialization
	void Start ()
	{
		// Once the count is over 10, a new one is dropped without being counted. It never reaches
		// AnimEnd, so no decrement is needed.
		if (tishibukiCnt > 10) {
			Destroy (this.gameObject);
			return;
		}
		tishibukiCnt++;
	}
	
	void AnimEnd ()
	{
		// Releases this object's slot; FightBoss clears effects through here too.
		tishibukiCnt--;
		Destroy (this.gameObject);
	}
}
