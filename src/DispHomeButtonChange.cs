/*
 * Each frame, swaps this object's sprite according to the current scene name, so sprites must hold
 * at least two entries.
 */
using UnityEngine;
using SylaRiaFramework;

public class DispHomeButtonChange : MonoBehaviour
{
	private SpriteRenderer sr;
	public Sprite[] sprites = new Sprite[2];

	void Start ()
	{
		sr = GetComponent<SpriteRenderer> ();
	}

	void Update ()
	{
		// sprites[1] in the home scene, sprites[0] elsewhere.
		if (SylaRiaFramework.App.sceneName == "HomeScene") {
			sr.sprite = sprites [1];
		} else {
			sr.sprite = sprites [0];
		}
	}
}
