/*
 * Places this object once at start, 200 units above the object named Footer, keeping its own x and
 * z.
 */
using UnityEngine;

public class CharaShopCanvasPosY : MonoBehaviour
{
	private Transform footer;
	void Start ()
	{
		footer = GameObject.Find ("Footer").transform;
		Vector3 temp = this.transform.position;
		this.transform.position = new Vector3 (temp.x, footer.position.y + 200.0f, temp.z);
	}
	
}
