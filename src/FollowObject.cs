/*
 * Keeps this object at a fixed x/y offset from another object, leaving its own z unchanged.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
	[SerializeField]private
	GameObject followObj;
	[SerializeField]
	private GameObject followParent;
	[SerializeField]
	public string followObjpath = string.Empty;
	[SerializeField]
	public string followParentpath = string.Empty;
	[SerializeField]
	public Vector3 relativePos;
	
	// Update is called once per frame
	void Update ()
	{
		if (followObj != null) {
			transform.position = 
				new Vector3 (followObj.transform.position.x + relativePos.x,	//X座標
				            followObj.transform.position.y + relativePos.y,	//Y座標
				            transform.position.z);		//Z座標
		} else {
			// Until the target is found, each frame looks up the target and the parent by path,
			// reparents this object and moves it to the last sibling position.
			followObj = GameObject.Find (followObjpath);
			followParent = GameObject.Find (followParentpath);
			transform.SetParent (followParent.transform);
			transform.SetAsLastSibling ();
		}
	}
}
