/*
 * Shows or hides the buy button for the character selected in the popup, redrawing only when that
 * character's count changes; a count of -1 makes the sprite fully transparent and disables the
 * collider so it cannot be tapped.
 */
using UnityEngine;
using SylaRiaFramework;

/// <summary>
/// キャラクターボタン購入.
/// </summary>
public class CharaButtonBuy : MonoBehaviour {

	SpriteRenderer sr;

    BoxCollider2D bc;

    BigInteger num = 0;

	// Use this for initialization
	void Start () {
		sr = this.GetComponent<SpriteRenderer> ();
        bc = GetComponent<BoxCollider2D>();
        num = App.charaNum[App.selectPopupCharaID];
        UpdateBuyButton();
	}

	// Update is called once per frame
	void Update () {
        // Compares against the cached count so the sprite is not reloaded every frame.
        if (num == App.charaNum[App.selectPopupCharaID]) {
            return;
        }
        num = App.charaNum[App.selectPopupCharaID];
        UpdateBuyButton();
	}

    private void UpdateBuyButton()
    {
        if (App.charaNum[App.selectPopupCharaID] == -1)
        {
            sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
            sr.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            bc.enabled = false;
        }
        else {
            sr.sprite = Resources.Load<Sprite>("Image/UI/bt_buy");
            sr.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            bc.enabled = true;
        }
    }
}
