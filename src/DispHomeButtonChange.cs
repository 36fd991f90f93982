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
		// Both branches set sprites[1], so the array needs at least two entries.
		if (SylaRiaFramework.App.sceneName == "HomeScene") {
			sr.sprite = sprites [1];
		} else {
			sr.sprite = sprites [1];
		}
	}
}
