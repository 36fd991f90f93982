/*
 * Shows App.floor as three digit sprites on child objects named "100", "10" and "1", redrawing
 * only when the value changes. Init runs lazily on the first draw: it maps child names to their
 * SpriteRenderers and loads digit sprites 0–9 from Resources.
 */
using UnityEngine;
using System.Collections;//System.Collections を使用するのに必要
using System.Collections.Generic;
using SylaRiaFramework;

public class FloorCounter : MonoBehaviour
{
	private long floor;
	private Dictionary<string, SpriteRenderer> sr;
	private Sprite[] sprite;

	// Use this for initialization
	void Start ()
	{
		floor = App.floor;
		UpdateFloorCount ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (floor == App.floor) {
			return;
		} else {
			floor = App.floor;

		}
		UpdateFloorCount ();
	}

	private void Init ()
	{
		// Runs only once, because later calls find sr already set.
		if (sr != null) {
			return;
		}

		sr = new Dictionary<string, SpriteRenderer> ();
		foreach (Transform child in transform) {
			// Child names must be unique, since Dictionary.Add throws on a duplicate key.
			sr.Add (child.gameObject.name, child.gameObject.GetComponent<SpriteRenderer> ());
		}

		sprite = new Sprite[10];
		sprite [0] = Resources.Load<Sprite> ("Image/UI/0");
		sprite [1] = Resources.Load<Sprite> ("Image/UI/1");
		sprite [2] = Resources.Load<Sprite> ("Image/UI/2");
		sprite [3] = Resources.Load<Sprite> ("Image/UI/3");
		sprite [4] = Resources.Load<Sprite> ("Image/UI/4");
		sprite [5] = Resources.Load<Sprite> ("Image/UI/5");
		sprite [6] = Resources.Load<Sprite> ("Image/UI/6");
		sprite [7] = Resources.Load<Sprite> ("Image/UI/7");
		sprite [8] = Resources.Load<Sprite> ("Image/UI/8");
		sprite [9] = Resources.Load<Sprite> ("Image/UI/9");
	}

	private void UpdateFloorCount ()
	{
		Init ();

		// Only the last three digits appear: floor 1234 gives 2, 3 and 4.
		long dispFloor_100 = (floor / 100) % 10;
		long dispFloor_10 = ((floor - (dispFloor_100 * 100)) / 10) % 10;
		long dispFloor_1 = (floor % 10);
		
		sr ["100"].sprite = sprite [dispFloor_100];
		sr ["10"].sprite = sprite [dispFloor_10];
		sr ["1"].sprite = sprite [dispFloor_1];

		return;
	}
}
