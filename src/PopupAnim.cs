/*
 * Plays the "NotBuy" state on the Animator fetched in Start, so NotBuyAnim works only after Start
 * has run.
 */
using UnityEngine;
using SylaRiaFramework;

public class PopupAnim : MonoBehaviour {

    private Animator animator;

	// Use this for initialization
	void Start () {
        animator = GetComponent<Animator>();
	}

    public void NotBuyAnim()
    {
        animator.Play("NotBuy");
    }




}
