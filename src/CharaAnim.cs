using UnityEngine;
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using SylaRiaFramework;

/// <summary>
/// キャラクターの動きを制御するスクリプト
/// </summary>
public class CharaAnim : MonoBehaviour
{
	/// <summary>
	/// 何番目に配置されているか
	/// </summary>
	private int positionID;

	/// <summary>
	/// マップID
	/// </summary>
	private int mapID;

	/// <summary>
	/// アニメーター
	/// </summary>
	private Animator animator;

	/// <summary>
	/// アニメーションステータス
	/// </summary>
	private AnimatorStateInfo animStatus;

	/// <summary>
	/// スプライトレンダラー
	/// </summary>
	private SpriteRenderer sr;

	/// <summary>
	/// 今のスプライト
	/// </summary>
	private string nowSprite = "";

	/// <summary>
	/// スプライトのリスト
	/// </summary>
	private Dictionary<string, Sprite> sprites;

	/// <summary>
	/// アタックモード時間
	/// </summary>
	private float attackTimer = 0;

	/// <summary>
	/// 攻撃する時間
	/// </summary>
	private float attackTime = 3;

	/// <summary>
	/// エントリーする時間
	/// </summary>
	private float entryTimer = 0;

	/// <summary>
	/// エントリーする時間
	/// </summary>
	private float entryTime = 3;

	/// <summary>
	/// 攻撃エフェクト回数
	/// </summary>
	private int attackEffectCnt = 0;

	/// <summary>
	/// アタックモードフラグ
	/// </summary>
	private bool isAttackMode = false;

	/// <summary>
	/// アニメーションの数
	/// </summary>
	private int animCnt = 0;

	/// <summary>
	/// 味方攻撃回数カウント
	/// </summary>
	private int heroAttackCnt = 0;

	/// <summary>
	/// 古いスプライト
	/// </summary>
	private Sprite oldSprite;

	/// <summary>
	/// アニメーションモード
	/// </summary>
	private int animMode = 1;
	// Use this for initialization

	void Start ()
	{
		string selfname = this.transform.parent.name;
		if (selfname == "BOSS") {
			positionID = App.ENEMY_POSITION_ID;
		} else {
			int.TryParse (selfname.Replace ("Chara_", ""), out positionID);
		}
		animator = GetComponent<Animator> ();
		animator.Play ("Base.battle_mychara_entry");
		isAttackMode = false;
		attackEffectCnt = 0;
		if (mapID >= 0) {
			attackTime = UnityEngine.Random.Range (0f, 3f);
		}
		animMode = 1;
	}

	// Update is called once per frame
	void Update () {

		#if TimeCheck
		TimeManager.instance.CheckStart("CharaAnim");
		#endif

		if (App.isRetryStageAnim) {
			return;
		}
		if (App.isNextStageAnim) {
			return;
		}
		if (App.isStoryModeAnim) {
			return;
		}
		if (App.isLoadingAnim) {
			return;
		}
		if (App.isTutorialPopupAnim) {
			return;
		}
		if (TutorialController.instance.CharaAnimStop ()) {
			return;
		}

		mapID = App.battleCharaMap [positionID] - 1;

		AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo (0);
		if (App.isStageStartAnim) {
			if (!animInfo.IsName ("Base.battle_mychara_entry") && !animInfo.IsName ("Base.battle_mychara_walk")) {			
				animator.Play ("Base.battle_mychara_entry");
			}
		} else {
			if (App.isGameOverAnim) {
				if (positionID != App.ENEMY_POSITION_ID) {
					animator.Play ("Base.battle_mychara_destroy");
				}
				Anim ();
				return;
			} else if (App.isClearAnim) {
				if (positionID == App.ENEMY_POSITION_ID) {
					animator.Play ("Base.battle_mychara_destroy");
				} else {
					animator.Play ("Base.battle_mychara_win");
				}
				Anim ();
				return;
			}
		}

		if (mapID == -1) {
			animator.enabled = false;
			return;
		} else {
			animator.enabled = true;
		}

		if (animInfo.IsName("Base.battle_mychara_destroy")) {						
			if (App.battleDestroyMap [positionID] == 0) {			
				entryTimer += Time.deltaTime;
				if (entryTimer > entryTime) {
					entryTimer = 0;
					animator.Play ("Base.battle_mychara_entry");
					return;
				}
			}
		} else {
			if (App.battleDestroyMap [positionID] == 1) {
				if ((!animInfo.IsName ("Base.battle_mychara_entry")) && (!animInfo.IsName ("Base.battle_mychara_destroy"))) {						
					animator.Play ("Base.battle_mychara_destroy");
					return;
				}
			} else if (animInfo.IsName ("Base.battle_mychara_walk")) {				

				if (positionID == 0) {
					if (App.isTouchClock) {
						heroAttackCnt++;
						attackEffectCnt = 0;
						if (heroAttackCnt > 4) {
							heroAttackCnt = 1;
						}
						animator.Play ("Base.battle_mychara_attack_1");
						return;
					}
				} else {
					attackTimer += Time.deltaTime;
					if (attackTimer > attackTime && positionID != 0) {	
						attackTimer = 0;
						if (positionID == App.ENEMY_POSITION_ID) {
							animator.Play ("Base.battle_boss_attack_1");
						} else {
							animator.Play ("Base.battle_mychara_attack_" + positionID);
						}
						return;
	    			}		
    			}
			}
		}

		if (isAttackMode) {
			// ティシュー
			if (attackEffectCnt % 10 == 0) {
                var eff = Util.CreateGameObject ("Prefab/Effect/EffectTishibuki", "EffectTishibuki");
				var pos = App.BOSS.GetComponent<SpriteRenderer> ().sprite.bounds.center;
				var pos2 = App.BOSS.transform.position + new Vector3 (pos.x, pos.y);
				eff.transform.position = new Vector3 (pos2.x + UnityEngine.Random.Range (-100f, 100f), pos2.y + UnityEngine.Random.Range (-100f, 100f), -7);
			}
			attackEffectCnt++;
		}

		Anim ();
		#if TimeCheck
		TimeManager.instance.CheckStop("CharaAnim");
		#endif
	}

	/// <summary>
	/// アニメーション
	/// </summary>
	private void Anim ()
	{
		if (animMode == 3 && positionID == 0) {
			ChangeSprite ("raion{2:D2}_03_{4}");
		} else {
			animCnt++;
			if (mapID < 0) {
				return;
			}

			if (animMode == 2) {
				if (animCnt >= App.charaStatus [mapID, animMode - 1].Length * 10) {
					animCnt = App.charaStatus [mapID, animMode - 1].Length * 9;
				}
			} else {
				if (animCnt >= App.charaStatus [mapID, animMode - 1].Length * 10) {
					animCnt = 0;
				}
			}
			ChangeSprite ("{1}{2:D2}_{3:D2}_{4}");
		}
	}

    /// <summary>
    /// アニメ攻撃
    /// </summary>
    public void ChangeSpriteAttack (int cnt = -1)
	{
		if (positionID != App.ENEMY_POSITION_ID) {
			isAttackMode = true;
		}
		if (cnt >= 0) {
			animCnt = cnt;
		}
		animMode = 3;
	}

    /// <summary>
    /// アニメ停止
    /// </summary>
    public void ChangeSpriteWalk ()
	{
		animMode = 1;
		isAttackMode = false;
	}

    /// <summary>
    /// アニメ破壊
    /// </summary>
    public void ChangeSpriteDestroy ()
	{
		animMode = 2;
		isAttackMode = false;
	}

	/// <summary>
	/// 復帰時の再利用
	/// </summary>
	public void AtDestroy ()
	{		
		App.battleDestroyMap [positionID] = 0;
		attackTimer = 0;
		entryTimer = 0;   
		ArrayList mapIdArray = new ArrayList ();
		int[] charaAry = new int[App.charaClassNum];
		if (positionID == 0) {
            App.battleCharaMap[positionID] = 1;
        }
        else if (positionID != App.ENEMY_POSITION_ID) {			
			for (int i = 1; i < App.charaClassNum; i++) {				
				charaAry [i] = i + 1;
			}
            for (int i = 1; i < App.battleCharaMap.Length - 1; i++) {
                if (App.battleCharaMap [i] > 0) {
                    charaAry[App.battleCharaMap [i] - 1] = 0;
                }
            }
			for (int i = 0; i < charaAry.Length; i++) {				
				if (charaAry [i] > 0) {					
					mapIdArray.Add(charaAry [i]);
				}
			}					
			if (mapIdArray.Count > 0) {						
				var randId = (int)mapIdArray [UnityEngine.Random.Range (0, mapIdArray.Count)];
				App.battleCharaMap [positionID] = randId;
			}
		}

		entryTime = 0;
		if (positionID == 0) {
			attackTime = 0;
		} else {
			attackTime = UnityEngine.Random.Range (0f, 3f);
		}

		isAttackMode = false;
		attackEffectCnt = 0;
	}

	/// <summary>
	/// スプライトのチェンジ
	/// </summary>
	/// <param name="key">Key.</param>
	private void ChangeSprite (string key)
	{
		int evoType = 1;
		if (positionID == App.ENEMY_POSITION_ID) {
			evoType = App.enemyEvo + 1;
			
		} else {
			if (App.charaNum [mapID] >= App.charaEvoNumV2) {
				evoType = 3;
			} else if (App.charaNum [mapID] >= App.charaEvoNumV1) {
				evoType = 2;
			} else {
				evoType = 1;
			}
		}
        key = string.Format (key,
			App.battleCharaMap [positionID],
			App.charaName [mapID % 68],
			evoType,
			animMode,
			App.charaStatus [mapID, animMode - 1].Substring (animCnt / 10, 1));
		
		if (nowSprite == key) {
			return;
		}

		nowSprite = key;
		if (sr == null) {
			sr = transform.FindChild ("Image").GetComponent<SpriteRenderer> ();
		}

		if (sprites == null) {
			sprites = new Dictionary<string, Sprite> ();
		}
		if (!sprites.ContainsKey (key)) {
			sprites.Add (key, Resources.Load<Sprite> ("Image/chara/" + key));
		}
		if (positionID == App.ENEMY_POSITION_ID) {
			Debug.Log (key + ":" + sr.sprite + ":" + sprites [key]);
		}
		sr.sprite = sprites [key];
		oldSprite = sprites [key];
		if (positionID == App.ENEMY_POSITION_ID) {
			Debug.Log (key + ":" + sr.sprite + ":" + sprites [key]);
		}
	}

	/// <summary>
	/// 強制画面破壊（ランダム）
	/// </summary>
	public void RandomAction(){
		var randomChoice = UnityEngine.Random.Range (0, 4);
		switch (randomChoice) {
		case 0:
			ActionEnemy_1 ();
			break;
		case 1:
			ActionEnemy_2 ();
			break;
		case 2:
			ActionEnemy_3 ();
			break;
		case 3:
			ActionEnemy_4 ();
			break;
		}
	}

	/// <summary>
	/// 強制画面破壊.
	/// </summary>
	public void ActionEnemy_1 () {
		for (int id = 0; id < App.MY_CHARA.Length; id++) {
			if ((App.battleCharaMap[id] != 0) ||(App.battleDestroyMap[id] != 0)){
				App.battleDestroyMap[id] = UnityEngine.Random.Range(0, 2);
				if (App.battleDestroyMap[id] == 1) {
                    var eff = Util.CreateGameObject ("Prefab/Effect/EffectCutter", "EffectCutter");
					var pos = App.MY_CHARA [id].transform.position;
					eff.transform.position = new Vector3 (pos.x, pos.y, -7);
				}
			}
		}
	}
	/// <summary>
	/// 強制画面破壊（動く方）.
	/// </summary>
	public void ActionEnemy_2 () {
		for (int id = 0; id < 7; id++) {
			if ((App.battleCharaMap[id] != 0) ||(App.battleDestroyMap[id] != 0)){
				App.battleDestroyMap[id] = 1;
			}
		}
		Util.CreateGameObject ("Prefab/Effect/EffectImpact", "EffectImpact");
	}

	/// <summary>
	/// 強制画面破壊（下段）.
	/// </summary>
	public void ActionEnemy_3 () {
		int[] destroyTarget = new int[]{ 2, 3, 6, 7, 9, 10, 14, 15 };
		for (int targetIndex = 0; targetIndex < destroyTarget.Length; targetIndex++) {
			var id = destroyTarget [targetIndex] - 1;
			if ((App.battleCharaMap[id] != 0) ||(App.battleDestroyMap[id] != 0)){
				App.battleDestroyMap[id] = 1;
			}
		}
        Util.CreateGameObject ("Prefab/Effect/EffectBeam1Way", "EffectBeam1Way");
	}

	/// <summary>
	/// 強制画面破壊（中段）.
    /// ブレス
	/// </summary>
	public void ActionEnemy_4 () {
		int[] destroyTarget = new int[]{ 1, 2, 3, 4, 5, 6, 7, 9, 10, 14, 15 };
		for (int targetIndex = 0; targetIndex < destroyTarget.Length; targetIndex++) {
			var id = destroyTarget [targetIndex] - 1;
			if ((App.battleCharaMap[id] != 0) ||(App.battleDestroyMap[id] != 0)){
				App.battleDestroyMap[id] = 1;
			}
		}
        Util.CreateGameObject ("Prefab/Effect/EffectBeam2Way", "EffectBeam2Way");
	}
}
