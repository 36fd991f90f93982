/*
 * Animates the icon of the character selected in the popup: each frame advances a counter, and
 * every ten frames the next letter of that character's status string for the current mode becomes
 * a format argument for the sprite path. The ChangeSprite methods set the mode (1, 2 or 3), which
 * picks the status string; an id under 20 also picks an evolution level from the owned count.
 */
using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// キャラクターポップアップ背景.
/// </summary>
public class CharaPopupBG : MonoBehaviour {

	/// <summary>
	/// アニメーション用カウント
	/// </summary>
	private int animCnt = 0;
	/// <summary>
	/// Frames each status letter holds; the counter wraps at the string length times this.
	/// </summary>
	private static int animChangeCnt = 10;
	/// <summary>
	/// 遊技者側のスプライト定義
	/// </summary>
	SpriteRenderer sr;

	int id;

	private BigInteger charanum = 0;
	private string nowEvo = "";
	private string mode = "";

	/// <summary>
	/// アニメーションモード
	/// </summary>
	private int animMode = 1;

	// 今のスプライト
	private string nowSprite = "";

	/// <summary>
	/// 開始処理
	/// </summary>
	void Start () {
		sr = GetComponent<SpriteRenderer> ();
		id = App.selectPopupCharaID;
        Debug.Log("selectPopupCharaID:" + id);
		mode = App.selectPopupCharaMode;
		animMode = 1;		
	}

	/// <summary>
	/// 毎フレーム処理する内容
	/// </summary>
	void Update () {
        Anim();
	}

    /// <summary>
    /// スプライトチェンジ
    /// </summary>
    /// <param name="key">Key.</param>
    private void ChangeSprite(string key) {

        int evoType = 1;
        if (id < 20) {
            if (App.charaNum [id] >= App.charaEvoNumV2) {
                evoType = 3;
            } else if (App.charaNum [id] >= App.charaEvoNumV1) {
                evoType = 2;
            } else {
                evoType = 1;
            }
        }
        // Example: id 0 at evolution 2 with the format Image/chara/{1}{2:D2}icon gives
        // Image/chara/ plus the name plus 02icon; the id, mode and letter arguments are unused by
        // that format.
        key = string.Format(key, 
			id + 1,
			App.charaName [id % 68],
			evoType,
			animMode,
			App.charaStatus [id, animMode - 1].Substring (animCnt / CharaPopupBG.animChangeCnt, 1));
        if (nowSprite == key) {
            return;
        }

        nowSprite = key;
        if (sr == null) {
			sr = this.transform.GetComponent<SpriteRenderer> ();
		}
		if (sr != null) {
			sr.sprite = Resources.Load<Sprite> (key);
		}
	}

    /// <summary>
    /// アニメ攻撃
    /// </summary>
    public void ChangeSpriteAttack ()
	{
		animMode = 3;
	}

    /// <summary>
    /// アニメ停止
    /// </summary>
    public void ChangeSpriteWalk ()
	{
		animMode = 1;
	}

    /// <summary>
    /// アニメ破壊
    /// </summary>
    public void ChangeSpriteDestroy ()
	{
		animMode = 2;
	}

	/// <summary>
	/// アニメーション
	/// </summary>
	private void Anim ()
	{
		animCnt++;
			if (animCnt >= App.charaStatus [id, animMode - 1].Length * CharaPopupBG.animChangeCnt) {
				animCnt = 0;
			}

        ChangeSprite("Image/chara/" + "{1}{2:D2}icon");
	}
}
