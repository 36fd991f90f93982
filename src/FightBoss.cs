/*
 * Drives a button that switches between stepping back one floor and returning to the floor saved
 * in App.stopFloor. UpdateDisp runs every frame and sets the button's visibility, colour and label
 * from App's animation flags and floor state. OnClick clears lingering effects, starts the
 * stage-start animation and flips App.isNegativeFeedBack. Both click paths load user data into App
 * first and write App back last, so floor changes persist.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;

public class FightBoss : MonoBehaviour
{
	private Text uitext;
	private Button uibutton;
	private Image uiimage;

	// Use this for initialization
	void Start ()
	{
		uitext = transform.FindDeep ("fight_boss_text").GetComponent<Text> ();
		uibutton = GetComponent<Button> ();
		uiimage = GetComponent<Image> ();
		UpdateDisp ();
	}
	
	// Update is called once per frame
	void Update ()
	{

		UpdateDisp ();
	}

	public void OnClick ()
	{
		if (App.isGameOverAnim || App.isStageStartAnim || App.isRetryStageAnim) {
			return;
		}

		// Clears leftover effects; each releases its slot in its counter.
		GameObject[] damageNums = GameObject.FindGameObjectsWithTag ("DamageDispNum");
		foreach (GameObject go in damageNums) {
			Destroy (go);
		}

		GameObject[] tishibukis = GameObject.FindGameObjectsWithTag ("Tishibuki");
		foreach (GameObject go in tishibukis) {
			go.SendMessage ("AnimEnd");
		}
		// Set before the floor changes. While it is true, UpdateDisp hides the button, which
		// blocks a second click.
		App.isStageStartAnim = true;

		if (App.isNegativeFeedBack) {
			//処理の戻し
			UserDataManager.instance.UserToApp ();
			App.isCoinGetAnim = false;
			App.isClearAnim = false;
			App.isEffectAnim = false;
			App.isNegativeFeedBack = false;
			App.floor = App.stopFloor;
			// Stage maps the floor into 1..N-1, where N is the stagedata row count, and loopcnt
			// counts full cycles. With N = 11, floor 23 gives stage 3 and loopcnt 2.
			App.stage = (int)((App.floor - 1) % (App.stagedata.GetLength (0) - 1) + 1);
			App.loopcnt = (int)((App.floor - 1) / (App.stagedata.GetLength (0) - 1));
			App.LoadFloorData ();
			UserDataManager.instance.AppToUser();
		} else if (!App.isNegativeFeedBack) {
			UserDataManager.instance.UserToApp ();
			App.isNegativeFeedBack = true;
			// Saves the current floor so the other branch can return to it. The floor never drops
			// below 1.
			App.stopFloor = App.floor;
			if (App.floor <= 1) {
				App.floor = 1;
			} else {
				App.floor--;
			}
			App.stage = (int)((App.floor - 1) % (App.stagedata.GetLength (0) - 1) + 1);
			App.loopcnt = (int)((App.floor - 1) / (App.stagedata.GetLength (0) - 1));
			App.LoadFloorData ();
			UserDataManager.instance.AppToUser();
		}
	}

	private void UpdateDisp ()
	{
		if (App.isNegativeFeedBack) {
			if (App.isGameOverAnim || App.isStageStartAnim || App.isRetryStageAnim) {
				uitext.text = string.Empty;
				uibutton.interactable = false;
				uiimage.enabled = false;
				return;
			}
			uibutton.interactable = true;
			uiimage.enabled = true;
			uitext.text = App.GetLang ("fight_boss_mes_positive");
			uiimage.color = new Color (0.5f, 0.5f, 1.0f, 1.0f);
		} else {
			if (App.isClearAnim || App.isGameOverAnim || App.isCoinGetAnim || App.isStageStartAnim || App.isRetryStageAnim) {
				uitext.text = string.Empty;
				uibutton.interactable = false;
				uiimage.enabled = false;
				return;
			}
			// Offered only when the floor has not passed stopFloor and does not end in 1. For
			// example, floor 11 hides the button and floor 12 shows it.
			if (App.floor <= App.stopFloor && App.floor % 10 != 1) {
				uibutton.interactable = true;
				uiimage.enabled = true;
				uitext.text = App.GetLang ("fight_boss_mes_negative");
				uiimage.color = new Color (1.0f, 0.0f, 0.0f, 1.0f);
			} else {
				uitext.text = string.Empty;
				uibutton.interactable = false;
				uiimage.enabled = false;
			}
		}
	}
}
