using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;

/// <summary>
/// チュートリアルコントローラ.
/// </summary>
public class TutorialController : MonoBehaviour
{

	// シングルトン
	public static TutorialController instance;
	// 制限用のデバッグ変数
	public bool[] debugTutorialLevelOfAchievement;
	// 制限用につける矢印の数
	public float timer;
	public int arrowNum;
	// 矢印用の枠
	private GameObject arrow;
	public static int tutorialMAX = 13;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{	
		debugTutorialLevelOfAchievement = null;

		// シングルトン処理
		// 既にあったら潰される
		if (instance != null) {
            Destroy (gameObject);
			return;
		} else {
			// 生成
			instance = this;
		}
	}

	/// <summary>
	/// 矢印のチェンジ.
	/// </summary>
	/// <param name="n">N.</param>
	public void ArrowChange(int n){
		Destroy (arrow);
		arrowNum = n;
        Debug.Log ("Prefab/Tutorial/tutorial_arrow" + n);
		arrow = Instantiate (Resources.Load ("Prefab/Tutorial/tutorial_arrow" + n)) as GameObject;
	}

	/// <summary>
	/// ポップアップのチェンジ.
	/// </summary>
	/// <param name="n">N.</param>
	public void PopupChange(int n, string keyword = "tutorial_popup")
	{
        var popup = Util.CreatePopup("Prefab/Popup/TutorialPopup", "TutorialPopup", transform, true);
        var bg = popup.FindDeep("bg_popup");
        var sr = bg.GetComponent<SpriteRenderer>();
        sr.sprite = Resources.Load<Sprite>($"Image/tutorial/tutorial_popup_{App.LANGUAGE_ROOT.Replace("la_", string.Empty)}/{keyword}{n.ToString ("D2")}");
	}

	/// <summary>
	/// Update this instance.
	/// チェックポイント処理
	/// </summary>
	void Update ()
	{	
		#if TimeCheck
		TimeManager.instance.CheckStart("Tutorial");
		#endif

		if (!App.isInit) {
			return;
		}

		if (App.isFinish) {
			return;
		}

		if (App.isLoadingAnim) {
			return;
		}

		if (App.isStoryModeAnim) {
			return;
		}

		if (App.sceneName == "StoryModeScene"){
			return;
		}

        if (App.nowPopupObj != null){
            return;
        }

		if (App.isTutorial == null) {
			return;
		}

		if (App.isTutorial.Length <= 0) {
			return;
		}

		if (debugTutorialLevelOfAchievement == null) {
			debugTutorialLevelOfAchievement = new bool[App.isTutorial.Length];
		}

		// ロード用チュートリアルフラグの受渡
		for (int i = 0; i < App.isTutorial.Length; i++) {
			debugTutorialLevelOfAchievement [i] = App.isTutorial [i];
		}

		if (timer > 0) {
			timer -= Time.deltaTime;
		}

		// nに入れる情報は「次に説明するフラグ」

		// 0.チュートリアル説明
		if (GetTutorial (0)) {
			PopupChange (1, "tutorial_popup");
			SetTutorial (0);
			timer = 2;
			App.AddProd (100);
			arrow = null;
		// 1.ハローヴェンデッタ説明
		} else if (GetTutorial (1)) {
			PopupChange (2, "tutorial_popup");
			SetTutorial (1);
			timer = 0.1f;
		// 説明が終わったらタップ2回させる
		} else if (timer <= 0 && arrowNum != 1 && GetTutorial (2)) {
			ArrowChange (1);
		// 2.ハローヴェンデッタ説明後
		} else if (App.tapCnt >= 10 && GetTutorial (2)) {
			Destroy (arrow);
			PopupChange (3, "tutorial_popup");
			SetTutorial (2);
			timer = 0.1f;
		// 説明が終わったらボス出現矢印
		} else if (timer <= 0 && arrowNum != 2 && GetTutorial (3)) {
			ArrowChange (2);
		// 3.味方育成説明
		} else if (timer <= 0 && arrowNum != 3 && GetTutorial (4)) {
			ArrowChange (3);
		} else if (timer <= 0 && arrowNum != 6 && GetTutorial (6)) {
			ArrowChange (6);
		} else if (GetTutorial (8)) {
			SetTutorial (8);
			timer = 0.1f;
			App.spAttackTimer = 0;
			User.SetData ("spAttackTimer", App.spAttackTimer);
			PopupChange (8, "tutorial_popup");
		// 説明が終わったら矢印
		} else if (timer <= 0 && arrowNum != 5 && GetTutorial (9)) {
			ArrowChange (5);
		// 4.ブーストボタン説明
		} else if (GetTutorial (10)) {
			Destroy (arrow);
			PopupChange (10, "tutorial_popup");
			SetTutorial (10);
		// 5.動き説明
		} else if (GetTutorial (11)) {
			SetTutorial (11);
			PopupChange (11, "tutorial_popup");
		// 6.スキル説明
		} else if (GetTutorial (12)) {
			SetTutorial (12);
			PopupChange (12, "tutorial_popup");
		// 7.Like動画
		} else if (GetTutorial (13)) {
			User.GetData ("spAttackTimer", ref App.spAttackTimer);
			App.spAttackTimer = App.spAttackMax;
			User.SetData ("spAttackTimer", App.spAttackTimer);
			SetTutorial (13);
			timer = 1.0f;
		// 8.動画シェア説明
		} else if (GetTutorial (14) && timer <= 0) {
			SetTutorial (14);
		}

		#if TimeCheck
		TimeManager.instance.CheckStop("Tutorial");
		#endif
	}

	/// <summary>
	/// Determines whether this instance is touch prod.
	/// </summary>
	public bool TouchProd ()
	{		
		if (App.isTutorial [1] && !App.isTutorial [2]) {
			return true;
		}

		if (!App.isTutorial [tutorialMAX]) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Determines whether this instance is home button tap.
	/// </summary>
	public bool HomeButtonTap ()
	{			
		if (GetTutorial (2)) {
			return false;
		}

		if (GetTutorial (3)) {
			SetTutorial (3);
			timer = 0.1f;
			return true;
		}

		return App.isTutorial [tutorialMAX];
	}

	/// <summary>
	/// Determines whether this instance is chara_usagi icon tap.
	/// </summary>
	public bool CharaUsagiIconTap ()
	{	
		if (GetTutorial (4)) {
			SetTutorial (4);
			ArrowChange (4);
			return true;
		}

		return App.isTutorial [tutorialMAX];
	}

	/// <summary>
	/// Determines whether this instance is chara_raion icon tap.
	/// </summary>
	public bool CharaRaionIconTap ()
	{	
		if (GetTutorial (6)) {
			SetTutorial (6);
			ArrowChange (4);
			return true;
		}

		return App.isTutorial [tutorialMAX];
	}

	/// <summary>
	/// Determines whether this instance is chara buy tap.
	/// </summary>
	public bool CharaBuyTap ()
	{	
		if (GetTutorial (5)) {
			SetTutorial (5);
		
			PopupChange (4, "tutorial_popup");
			Destroy (arrow);
			timer = 0.1f;
			return true;
		}

		if (GetTutorial (7)) {
			SetTutorial (7);
			PopupChange (5, "tutorial_popup");		
			Destroy (arrow);
			Destroy (App.nowWindowObj);
			return true;
		}

		return App.isTutorial [tutorialMAX];
	}

	/// <summary>
	/// Determines whether this instance is shop button push.
	/// </summary>
	public bool ShopButtonPush ()
	{	
		if (GetTutorial (9)) {
			SetTutorial (9);
			return true;
		}
			
		return App.isTutorial [tutorialMAX];
	}

	/// <summary>
	/// Determines whether this instance is boost icon tap.
	/// </summary>
	public bool BoostIconTap ()
	{		
		if (GetTutorial (10)) {
			SetTutorial (10);
			return true;
		}

		return App.isTutorial [tutorialMAX];
	}

	public bool BoostBuy(){
		if (GetTutorial (11)) {
            CameraUtility.instance.SceneTrans ("HomeScene");
			PopupChange (7, "tutorial_popup");		
			SetTutorial (11);
			return true;
		}
		return false;

	}

	/// <summary>
	/// Determines whether this instance is SPAttackPush.
	/// </summary>
	public bool SPAttackPush ()
	{		
		if (GetTutorial (9)) {
			SetTutorial (9);
            PopupChange (9, "tutorial_popup");
            Destroy (arrow);
			return true;
		}

		return false;
	}

	public bool CharaAnimStop ()
	{		
		if (GetTutorial (14)) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Determines whether tutorial step n is the next one to run.
	/// </summary>
	/// <param name="n">int</param>
	private bool GetTutorial (int n)
	{		
		if (n <= 0) {
			return !App.isTutorial [0];
		}

		if (n >= App.isTutorial.Length) {
			Debug.Log ("チュートリアルフラグの枠が足りません");
			return true;
		}

		return App.isTutorial [n - 1] && !App.isTutorial [n];
	}

	/// <summary>
	/// Sets the tutorial.
	/// </summary>
	private void SetTutorial (int n)
	{		
		App.isTutorial [n] = true;
		User.SetData ("isTutorial_" + n, "" + App.isTutorial [n]);

		Debug.Log ("チュートリアル" + n + "達成!!");
	}

	/// <summary>
	/// Tutorials the limit.
	/// </summary>
	/// <returns><c>true</c>, if limit was tutorialed, <c>false</c> otherwise.</returns>
	/// <param name="n">N.</param>
	public bool TutorialLimit (int n = 13)
	{		
		for (; n < App.isTutorial.Length; n++) {
			if (App.isTutorial [n]) {
                return true;
			}
		}
        return false;
	}
}
