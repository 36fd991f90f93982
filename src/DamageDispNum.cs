using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating damage number that rises, slows, fades and then removes itself.
/// </summary>
public class DamageDispNum : MonoBehaviour
{
	private Text uitext;
	private float lifetimer;
	private float vy;
	private float ay;
	private static int dispcnt = 0;

	// Use this for initialization
	void Start ()
	{
		// At most 30 are alive at once. OnDestroy decrements the count on every path.
		dispcnt++;
		if (dispcnt > 30) {
			Destroy (this.gameObject);
			return;
		}

		Vector3 temp = this.transform.position;
		// The x position is mirrored across the origin.
		this.transform.position = new Vector3 (-temp.x, temp.y, temp.z);

		vy = 500.0f;
		ay = 0.9f;

		lifetimer = 2.0f;
		uitext = GetComponent<Text> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		lifetimer -= Time.deltaTime;
		if (lifetimer < 0) {
			Destroy (this.gameObject);
			return;
		}


		Vector3 temp = this.transform.position;
		// The speed decays per frame, not per second. At 60 fps, 500 drops below 1 after about 60
		// frames.
		vy *=  ay;
		this.transform.position = new Vector3 (temp.x, temp.y + Time.deltaTime * vy, temp.z);
		// The alpha goes from 1 to 0 over the 2 s lifetime.
		uitext.color = new Color (uitext.color.r, uitext.color.g, uitext.color.b, lifetimer / 2.0f);

	}

	void OnDestroy ()
	{
		dispcnt--;
	}
}
