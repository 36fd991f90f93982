/*
 * Runs the main game loop on the static App state. At start it downloads text tables from the
 * server, caching each one on the device or falling back to a bundled copy, and parses them into
 * App arrays and dictionaries. Each frame after that, Update mirrors App values into inspector
 * fields, runs the tutorial popup sequences, recomputes production, boost and cooldown timers, and
 * picks one animation state from the App flags. The clear and game-over states move the stage
 * forward or show a retry popup. Timers are saved through User.GetData/SetData, so they carry over
 * between sessions.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using SylaRiaFramework;
using DG.Tweening;

public partial class GameRoot : MonoBehaviour {
	/// <summary>
	/// Update returns right after mirroring the debug fields while this is false.
	/// </summary>
	private bool isGameRoot = false;
	/// <summary>
	/// Counts seconds spent in the clear state; the clear step finishes once it passes 4.
	/// </summary>
	private float timerClear = 0;
	private float timerGameOver = 0;
	private float timerEffect = 0;
	private float timerAutoSave = 0;
	private float stageStartTimer = 0;

	public int debugNaviID;
	public long oldFloor;

	public bool lookedBackFloorTutorial = false;
	public bool lookedBossTutorial = false;
	public bool lookedShopTutorial = false;
	public bool lookedGameOverTutorial = false;
	public bool lookedStoryTutorial = false;
	public bool lookedShareTutorial = false;

	public GameObject debugPopupObj;
	public GameObject debugWindowObj;

	public bool isTutorialPopupAnim;

	//敵爆発timer設定
	public void ResetClearTimer(){
		// 99999 is far past the 4-second limit, so the next ClearAnimation frame finishes the
		// clear step at once.
		timerClear = 99999;
	}

	//CSVを読み込む
	private IEnumerator LoadCSV () {
		// The folder must exist before the File.WriteAllText calls below write their cached copies
		// into it.
		if(!Directory.Exists(Application.persistentDataPath + "/" + App.LANGUAGE_ROOT)) {
			Directory.CreateDirectory(Application.persistentDataPath + "/" + App.LANGUAGE_ROOT);
		}

		// Reused for each table; each block below overwrites it before parsing.
		var csv = "";

		// language
		using (WWW www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/" + App.LANGUAGE_ROOT + ".txt")){
			yield return www;
			// Unlike the tables below, a failed language download has no bundled fallback, so the
			// current language strings stay as they are.
			if( www.error != null){
				Debug.Log(App.LANGUAGE_ROOT+"読み込み失敗");
			}else{
				File.WriteAllText (Application.persistentDataPath + "/" + App.LANGUAGE_ROOT + "/" + App.LANGUAGE_ROOT + ".txt", www.text);
				csv = www.text;
				LoadLanguageCSV(csv);
			}
		}

		// const
		string filename = "in_game_const.txt";
		// The remaining blocks all work the same way: download, and on error load the bundled
		// Resources copy, otherwise cache the download; the table is parsed in either case, in the
		// order const, item, prod, floor, popup.
		using (WWW www = new WWW(Server.APP_ROOT + "/" + filename)){
			yield return www;
			if( www.error != null){
				Debug.Log("in_game_const"+"読み込み失敗");
				csv = Resources.Load<TextAsset>("in_game_const").text;
			}else{
				File.WriteAllText (Application.persistentDataPath + "/in_game_const.txt", www.text);
				csv = www.text;
			}
			LoadInGameConstCSV(csv);
		}

		using (WWW www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/tableItem.txt")){
			yield return www;
			if( www.error != null){
				Debug.Log("tableItem"+"読み込み失敗");
				csv = Resources.Load<TextAsset>(App.LANGUAGE_ROOT + "/tableItem").text;
			}else{
				File.WriteAllText (Application.persistentDataPath + "/" + App.LANGUAGE_ROOT + "/tableItem.txt", www.text);
				csv = www.text;
			}
			LoadItemCSV(csv);
		}
		using (WWW www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/tableProd.txt")){
			yield return www;
			if( www.error != null){
				Debug.Log("tableProd"+"読み込み失敗");
				csv = Resources.Load<TextAsset>(App.LANGUAGE_ROOT + "/tableProd").text;
			}else{
				File.WriteAllText (Application.persistentDataPath + "/" + App.LANGUAGE_ROOT + "/tableProd.txt", www.text);
				csv = www.text;
			}
			LoadProdCSV(csv);
		}
		using (WWW www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/tableFloor.txt")){
			yield return www;
			if( www.error != null){
				Debug.Log("tableFloor"+"読み込み失敗");
				csv = Resources.Load<TextAsset>(App.LANGUAGE_ROOT + "/tableFloor").text;
			}else{
				File.WriteAllText (Application.persistentDataPath + "/" + App.LANGUAGE_ROOT + "/tableFloor.txt", www.text);
				csv = www.text;
			}
			LoadFloorCSV(csv);
		}
		using (WWW www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/tableSimplePopup.txt")){
			yield return www;
			if( www.error != null){
				Debug.Log("tableSimplePopup"+"読み込み失敗");
				csv = Resources.Load<TextAsset>(App.LANGUAGE_ROOT + "/tableSimplePopup").text;
			}else{
				File.WriteAllText (Application.persistentDataPath + "/" + App.LANGUAGE_ROOT + "/tableSimplePopup.txt", www.text);
				csv = www.text;
			}
			LoadSimplePopupCSV(csv);
		}
	}

	/// <summary>
	/// Builds a name-to-float map from "name,value" lines, including the first line. The first
	/// occurrence of a name wins, and a value that fails to parse is stored as 0; for example
	/// "a,1.5" gives App.num["a"] = 1.5.
	/// </summary>
	private void LoadInGameConstCSV(string csv){
		// const
		App.num = new Dictionary<string, float>();
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);
	   	// With fewer than two lines the map is left new and empty.
	   	if(lines.Length < 2){return;}
	   	foreach(var line in lines){
	   		var po = line.Split(new [] { "," }, System.StringSplitOptions.None);
	   		if(po.Length < 2){continue;}
	   		if(App.num.ContainsKey(po[0])){continue;}
	   		var variable = 0f;
	   		float.TryParse(po[1],out variable);
	   		App.num.Add(po[0],variable);
	   	}
	}

	/// <summary>
	/// Applies language strings only if the file's update_date is at least the current one. If the
	/// file has no update_date line, every line is applied.
	/// </summary>
	private void LoadLanguageCSV(string csv){
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);

	   	// update check 現時点のやつよりも新しくなかったら全部更新しない
	   	long updated = 0;
		// If the current stamp is missing or unparsable it stays 0, so any file with a stamp is
		// accepted.
		long.TryParse(App.GetLang("update_date"),out updated);

	   	foreach(var line in lines){
	   		var po = line.Split(new [] { "," }, System.StringSplitOptions.None);
	   		if(po[0] == "update_date"){
	   			var updateValue = 0L;
	   			long.TryParse(po[1],out updateValue);
	   			// For example, a current stamp of 5 with a file stamp of 7 applies the file; a
	   			// file stamp of 3 returns with nothing changed.
	   			if(updated <= updateValue){
	   				break;
	   			}else{
	   				return;
	   			}
	   		}
	   	}

	   	foreach(var line in lines){
	   		var po = line.Split(new [] { "," }, System.StringSplitOptions.None);
	   		string key = po[0];
	   		// Blank lines are skipped; every other line must hold at least "key,value".
	   		if(key == string.Empty){continue;}
	   		App.UpdateLang(key,po[1]);
	   	}
	}

	/// <summary>
	/// Skips the header line and drops the last element, which is the empty string left by a
	/// trailing newline. For example "h\na\nb\n" splits into h, a, b and "", giving two rows: a and
	/// b.
	/// </summary>
	private void LoadItemCSV(string csv){
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);
	   	if(lines.Length < 2){return;}
	   	App.item = new string[lines.Length-2][];
	   	for(int i=1;i<lines.Length - 1;i++){
	   		App.item[i-1] = lines[i].Split(new [] { "," }, System.StringSplitOptions.None);
	   	}
	}

	private void LoadProdCSV(string csv){
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);
	   	if(lines.Length < 2){return;}
	   	App.chara = new string[lines.Length-2][];
	   	for(int i=1;i<lines.Length - 1;i++){
	   		App.chara[i-1] = lines[i].Split(new [] { "," }, System.StringSplitOptions.None);
	   	}
	}

	/// <summary>
	/// Maps an integer id in the first column to the second column; a header line parses as id 0.
	/// </summary>
	private void LoadTapCSV(string csv){
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);
	   	if(lines.Length < 2){return;}
	   	foreach(var line in lines){
	   		var po = line.Split(new [] { "," }, System.StringSplitOptions.None);
	   		if(po.Length < 2){continue;}
	   		var id = 0;
	   		int.TryParse(po[0],out id);
	   		App.tapUnlockList.Add(id,po[1]);
	   	}
	}

	private void LoadFloorCSV(string csv){
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);
	   	if(lines.Length < 2){return;}
	   	App.stagedata = new string[lines.Length-2][];
	   	for(int i=1;i<lines.Length - 1;i++){
	   		App.stagedata[i-1] = lines[i].Split(new [] { "," }, System.StringSplitOptions.None);
	   	}
	}

	/// <summary>
	/// Keys each row by its first column but stores the whole row, key included, so column indexes
	/// match the CSV.
	/// </summary>
	private void LoadSimplePopupCSV(string csv){
		// simplepopup
		App.simplePopup = new Dictionary<string, string[]>();
		var lines = csv.Replace("\r","").Split(new [] { "\n" }, System.StringSplitOptions.None);
	   	if(lines.Length < 2){return;}
	   	foreach(var line in lines){
	   		var po = line.Split(new [] { "," }, System.StringSplitOptions.None);
	   		if(po.Length < 2){continue;}
	   		if(App.simplePopup.ContainsKey(po[0])){
	   			Debug.Log("simplepopup duplicate key:"+po[0]);
	   			continue;
	   		}
	   		App.simplePopup.Add(po[0],po);
	   	}
	}

	//App変数を初期化
	private void InitAppData(){
		//キャラクター毎の設定
		App.charaNum = new int[App.chara.Length];
		App.charaSpeed = new BigDecimal[App.chara.Length];
		for(int i=0;i<App.chara.Length;i++){
			var strNum = 0;
			// Rows with fewer columns than CHARA_CSV has names are skipped, leaving their count at
			// 0 and their speed unset.
			if(App.chara[i].Length < System.Enum.GetNames(typeof(CHARA_CSV)).Length){continue;}
			int.TryParse(App.chara[i][(int)CHARA_CSV.VALUE],out strNum);
			App.charaNum[i] = strNum; 
			App.charaSpeed[i] = 0; 
		}
		// Tap damage comes from the first character row, so the prod table needs at least one row.
		App.touchPower = Calc.GetTapDamage(App.charaNum[0]);

		//アイテム毎の設定
		App.itemNum = new int[App.item.Length];
		for(int i=0;i<App.item.Length;i++){
			var strNum = 0;
			// The same length check as above, against ITEM_CSV.
			if(App.item[i].Length < System.Enum.GetNames(typeof(ITEM_CSV)).Length){continue;}
			int.TryParse(App.item[i][(int)ITEM_CSV.YEN],out strNum);
			App.itemNum[i] = strNum; 
		}

		// -1 marks a story not yet reached; ClearAnimation raises it to 0 when a stage unlocks
		// that story.
		App.cntLookedStory = new int[10];
		App.isTutorial = new bool[20];
		App.isAnnotation = new bool[1];
		for(int i=0;i<App.cntLookedStory.Length;i++){App.cntLookedStory[i] = -1;}

		App.floor = 1;
		App.stage = 1;

		App.touchID = 0;
		App.spAttackID = 1;
		App.backgroundID = 1;
		App.FriendMAXHP = 100;
		App.friendHP = App.FriendMAXHP;
		App.enemyHP = 100;
		App.EnemyMAXHP = 100;
		App.spAttackTimer = 600;
		App.spAttackMax = 600;
		App.isNegativeFeedBack = false;
		App.tapCnt = 0;

		App.prodBoostSpeed = 1;
		App.charaClassNum = 1;

		// Copies these starting values into the user data so they can be saved.
		UserDataManager.instance.AppToUser();
		Debug.Log("stage:"+App.stage);
	}

	void Awake(){
		// Hides every child at start.
		foreach (Transform child in transform){
			child.gameObject.SetActive(false);
		}
	}

	void Start () {
		// Update does nothing while isLoadingAnim stays true.
		App.isLoadingAnim = true;
		CameraUtility.instance.SceneTrans("LoadingScene");
		StartCoroutine (Init ());
	}

	//チュートリアル戦闘
	private IEnumerator BackFloorTutorial(){
		// Each tutorial coroutine shows popup i, waits until App.nowPopupObj is null (the popup
		// was closed), pauses briefly, and goes on to the next. At the end it sets a PlayerPrefs
		// key so the sequence is not triggered again, then clears its flags and naviID.
		for(int i=1;i<=4;i++){
			TutorialController.instance.PopupChange(i,"backfloor_popup");
			while(App.nowPopupObj != null){
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		PlayerPrefs.SetInt("looked_tutorial_backfloor_popup_complete", 1);
		lookedBackFloorTutorial = false;
		App.isTutorialPopupAnim = false;
		App.naviID = 0;
	}

	private IEnumerator BossTutorial(){
		for(int i=1;i<=2;i++){
			TutorialController.instance.PopupChange(i,"boss_popup");
			while(App.nowPopupObj != null){
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		PlayerPrefs.SetInt("looked_tutorial_boss_popup_complete", 1);
		lookedBossTutorial = false;
		App.isTutorialPopupAnim = false;
		App.naviID = 0;
	}

	private IEnumerator ShopTutorial(){
		for(int i=1;i<=5;i++){
			TutorialController.instance.PopupChange(i,"shop_popup");
			while(App.nowPopupObj != null){
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		PlayerPrefs.SetInt("looked_tutorial_shop_popup_complete", 1);
		lookedShopTutorial = false;
		App.isTutorialPopupAnim = false;
		App.naviID = 0;
	}

	private IEnumerator StoryTutorial(){
		for(int i=1;i<=1;i++){
			TutorialController.instance.PopupChange(i,"story_popup");
			while(App.nowPopupObj != null){
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		PlayerPrefs.SetInt("looked_tutorial_story_popup_complete", 1);
		lookedStoryTutorial = false;
		App.isTutorialPopupAnim = false;
		App.naviID = 0;
	}

	private IEnumerator ShareTutorial(){
		// Here the completion key is set before any popup shows, so the sequence counts as seen
		// even if it is cut short.
		PlayerPrefs.SetInt("looked_tutorial_share_popup_complete", 1);
		for(int i=1;i<=1;i++){
			TutorialController.instance.PopupChange(i,"share_popup");
			while(App.nowPopupObj != null){
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		lookedShareTutorial = false;
		App.isTutorialPopupAnim = false;
		App.naviID = 0;
	}
	private IEnumerator GameOverTutorial(){
		for(int i=1;i<=5;i++){
			TutorialController.instance.PopupChange(i,"gameover_popup");
			while(App.nowPopupObj != null){
				yield return null;
			}
			yield return new WaitForSeconds(0.05f);
		}
		PlayerPrefs.SetInt("looked_tutorial_gameover_popup_complete", 1);
		lookedGameOverTutorial = false;
		App.isTutorialPopupAnim = false;
		App.naviID = 0;
	}

	/// <summary>
	/// Returns true only when a sequence it would start is already running, which makes Update skip
	/// the rest of that frame. The frame that starts a sequence still returns false.
	/// </summary>
	private bool TutorialPopups(){
		// 0 means no floor has been recorded yet.
		if(oldFloor == 0){
			oldFloor = App.floor;
		} else {
			if(App.floor != oldFloor) {
				// oldFloor is not updated in this branch, so the check repeats each frame. Once
				// the sequence finishes, the completion key exists and the else branch records the
				// new floor.
				if(App.floor < oldFloor && !PlayerPrefs.HasKey("looked_tutorial_backfloor_popup_complete")){
					if(lookedBackFloorTutorial){return true;}
					lookedBackFloorTutorial = true;
					App.isTutorialPopupAnim = true;
					StartCoroutine (BackFloorTutorial());
				} else {
					oldFloor = App.floor;
				}
			}
		}
		// Boss floors are every tenth floor, for example 10 and 20.
		if(App.floor % 10 == 0) {
			if(!PlayerPrefs.HasKey("looked_tutorial_boss_popup_complete")) {
				if(lookedBossTutorial){return true;}
				lookedBossTutorial = true;
				App.isTutorialPopupAnim = true;
				StartCoroutine (BossTutorial());
			}
		}
		if(App.isGameOverAnim) {
			if(!PlayerPrefs.HasKey("looked_tutorial_gameover_popup_complete")) {
				if(lookedGameOverTutorial){return true;}
				lookedGameOverTutorial = true;
				App.isTutorialPopupAnim = true;
				StartCoroutine (GameOverTutorial());
			}
		}
		// naviID values 1 to 4 request the back-floor, shop, story and share sequences; each
		// sequence resets naviID to 0 when it ends.
		if(App.naviID == 1){
			if(lookedBackFloorTutorial){return true;}
			lookedBackFloorTutorial = true;
			App.isTutorialPopupAnim = true;
			StartCoroutine (BackFloorTutorial());
		} else if(App.naviID == 2){
			if(lookedShopTutorial){return true;}
			lookedShopTutorial = true;
			App.isTutorialPopupAnim = true;
			StartCoroutine (ShopTutorial());
		} else if(App.naviID == 3){
			if(lookedStoryTutorial){return true;}
			lookedStoryTutorial = true;
			App.isTutorialPopupAnim = true;
			StartCoroutine (StoryTutorial());
		} else if(App.naviID == 4){
			if(lookedShareTutorial){return true;}
			lookedShareTutorial = true;
			App.isTutorialPopupAnim = true;
			StartCoroutine (ShareTutorial());
		}
		return false;
	}

	void Update () {
		debugNaviID = App.naviID;
		debugPopupObj = App.nowPopupObj;
		debugWindowObj = App.nowWindowObj;
		isTutorialPopupAnim = App.isTutorialPopupAnim;
		if(!App.isInit || App.isFinish || !isGameRoot || App.isLoadingAnim){return;}

		// TutorialPopup
		if(TutorialPopups())return;

		// Timers and speeds update every frame, even during the transition states below.
		App.isTouchAble = true;
		UpdateProdSpeed();
		UpdateBoost();
		UpdateCoolTime();

		// While a transition flag is set, HP stops changing. Otherwise the states take priority in
		// this order: clear, then game over, then stage start.
		if(App.isNextStageAnim || App.isRetryStageAnim || App.isStoryModeAnim) {
			return;
		} else if(App.isClearAnim) {
			ClearAnimation();
		} else if(App.isGameOverAnim) {
			GameOverAnimation();
		} else if(App.isStageStartAnim) {
			StageStartAnimation();
		} else {
			if(App.isEffectAnim){
				EffectAnimation();
			}
			UpdateEnemyHP();
			UpdateFriendHP();
		}
	}

	//敵を倒した！
	private void ClearAnimation(){
		// isCoinGetAnim makes sure the enemy's gold is added only once per clear.
		if(!App.isCoinGetAnim){
			App.isCoinGetAnim = true;
			App.AddProd(App.enemyGold);
		}

		timerClear += Time.deltaTime;
		if(timerClear > 4.0f){

			// Reloads App values from the user data before the reset below.
			UserDataManager.instance.UserToApp();

			// UI反映
			App.friendHP = App.FriendMAXHP;
			timerClear = 0;
			App.isCoinGetAnim = false;

			App.isClearAnim = false;
			App.isEffectAnim = false;

			if(Server.GetBind("admode_inter") == "1") {
				var interval_admob_floor = 10;
				// When the value is missing or unparsable, TryParse sets the count to 0, so the
				// check below shows no ad. With an interval of 10, floor 30 shows one.
				int.TryParse(Server.GetBind("floor_interval_interstitial_cnt"),out interval_admob_floor);
				if(interval_admob_floor > 0 && App.floor % interval_admob_floor == 0){
					AdManager.ins.ShowInterstitial("floor_inter");
				}

				var interval_admob_destroy = 10;
				int.TryParse(Server.GetBind("destroy_interval_interstitial_cnt"),out interval_admob_destroy);
				if(interval_admob_destroy > 0 && App.winCnt % interval_admob_destroy == 0){
					AdManager.ins.ShowInterstitial("destroy_inter");
				}
			}

			// ad関連
			if(Server.GetBind("is_careward_cpa") == "1") {
				Debug.Log("careward:"+Server.GetBind("careward_stage")+"/"+App.floor);
				// Sends the external reward notification only when the current stage equals the
				// configured stage.
				if(int.Parse(Server.GetBind("careward_stage")) == App.stage){
					AD_IGAWorks.instance.FirstTimeExperience("NotifyPid");
				}
			}
			if(Server.GetBind("is_tapjoy_cpe") == "1") {
				Debug.Log("tapjoy:"+Server.GetBind("tapjoy_stage_cpe")+"/"+App.floor);
				if(int.Parse(Server.GetBind("tapjoy_stage_cpe")) == App.stage){
					TapjoyLib.instance.NotifyPid(Server.GetBind("tapjoy_stage_cpe_id"));
				}
			}

			// review popup
			if(Server.GetBind("is_review_popup_disp") == "1") {
				// The prompt shows at most once per device, because the key is set right after the
				// dialog opens.
				if(UnityEngine.PlayerPrefs.HasKey("tutorial_review_popup")){
				} else {
					DialogManager.instance.SetLabel(App.GetLang("review_popup_button_mes_yes"),App.GetLang("review_popup_button_mes_no"), App.GetLang("review_popup_button_mes_submit"));
					DialogManager.instance.ShowSelectDialog(Server.GetBind("reviewPointMes"), (isRes) => {
						if(isRes){
							StartCoroutine(LateReview());
						}
					});
					UnityEngine.PlayerPrefs.SetInt("tutorial_review_popup",1);
				}
			}

			// ad共通処理
			ReviewManager.instance.CheckPoint_Stage(App.stage);

			//ステージが"-"以外ならば
			var storySceneName = App.stagedata[App.stage-1][(int)FLOOR.STORY];
   			var modeSceneName = App.stagedata[App.stage-1][(int)FLOOR.SCENE];

			if(storySceneName != "-"){
				//ストーリー適用
				var id = 0;
				int.TryParse(storySceneName,out id);
				App.selectStoryID = id;
				// Raises a story from -1 (not reached) to 0; a higher count is kept.
				if(App.cntLookedStory[id] < 0)App.cntLookedStory[id] = 0;
			}else{
				App.selectStoryID = 0;
			}
			
			Debug.Log("floor:"+App.floor + "/loop floor:"+(App.stagedata.GetLength(0) - 1));
			// On the stage before the last data row, stage is reset to 0. The increment below then
			// brings it back to 1, so the stages loop. For example, with 51 rows, stage 50 becomes
			// 0 and then 1. After a negative feedback the stage stays.
			if(App.stage >= App.stagedata.GetLength(0) - 1 && !App.isNegativeFeedBack){
				Debug.Log("Loop");	
				App.stage = 0;
				App.loopcnt++;
			}

			//ステージ設定

			if(modeSceneName != "-"){
				//特殊モード時
				App.isNextStageAnim = true;
				if(App.sceneName != "HomeScene") {
					CameraUtility.instance.SceneTrans("HomeScene");
				}

				//開いているポップアップを閉じる
				if(App.nowPopupObj != null){Destroy(App.nowPopupObj);}
				GameObject obj = GameObject.Find ("TutorialPopup");
				if (obj != null) {
					GameObject.Destroy (obj);
				}

				//次ステージへ
				Util.CreatePopup ("Prefab/Popup/NextStagePopup",
					"NextStagePopup");
			} else {
				// After a negative feedback, stage and floor stay the same and only the floor data
				// is reloaded.
				if(App.isNegativeFeedBack){
					//死
				} else {
					//次ステージへ
					App.stage ++;
					App.floor ++;
				}

				App.LoadFloorData();
				//クリア処理
			}
			//セーブ
			UserDataManager.instance.AppToUser();
			User.Save ();
		}
	}

	//やられちゃった
	private void GameOverAnimation() {
		// Moves to the home scene, then shows the game-over popup after just over 2 seconds.
		if(App.sceneName != "HomeScene") {
			CameraUtility.instance.SceneTrans("HomeScene");
		}
		timerGameOver += Time.deltaTime;
		if(timerGameOver > 2.0f)
		{
			ShowGameOverPopup();
		}
	}

	//死
	private void ShowGameOverPopup() {
		// isRetryStageAnim makes Update return early until it is cleared.
		App.isRetryStageAnim = true;
		timerGameOver = 0;
		App.isGameOverAnim = false;

		//開いているポップアップを閉じる
		if(App.nowPopupObj != null){Destroy(App.nowPopupObj);}
		GameObject obj = GameObject.Find ("TutorialPopup");
		if (obj != null) {
			GameObject.Destroy (obj);
		}

		//ポップアップを表示
		Util.CreatePopup ("Prefab/Popup/GameOverPopup",
			"GameOverPopup");

		var interval_admob = 10;
		// As in ClearAnimation, a missing or unparsable value leaves 0, and then no ad is shown.
		int.TryParse(Server.GetBind("floor_interval_interstitial_cnt"),out interval_admob);
		if(interval_admob > 0 && App.floor % interval_admob == 0){
			AdManager.ins.ShowInterstitial("floor_inter");
		}
	}

	private IEnumerator LateReview()
    {
        // Opens the review page, waits one second, adds the chip reward, then syncs with the
        // server.
        Application.OpenURL(Server.GetBind("review_url"));

		// レビュー記憶処理
		yield return new WaitForSeconds(1);
		// A reward of 10 chips is the default, when reviewPoint is missing or fails to parse.
		int chip;
		if(!int.TryParse(Server.GetBind("reviewPoint"),out chip)) chip = 10;
		User.chip += chip;
		// The upload runs before the download, so the added chips reach the server before the
		// server state is pulled back.
		yield return StartCoroutine (ServerManager.instance.LocalToServer (null));
		yield return StartCoroutine (ServerManager.instance.ServerToLocal(true));
    }

	//自動ステージ中のアニメント
	private void StageStartAnimation() {
		// The stage-start state lasts just over 0.2 seconds; during it, stopFloor is set to one
		// past the current floor and saved every frame.
		stageStartTimer += Time.deltaTime;
		User.GetData ("stopFloor", ref App.stopFloor);
		App.stopFloor = App.floor + 1;
		if(stageStartTimer > 0.2f){
			stageStartTimer = 0;
			App.isStageStartAnim = false;
		}
		User.SetData<long>("stopFloor",App.stopFloor);
	}

	//エフェクトアニメーションの終了
	private void EffectAnimation() {
		timerEffect += Time.deltaTime;
		if(timerEffect > 2.0f)
		{
			timerEffect = 0;
			App.isEffectAnim = false;
		}
	}

	//必殺(水)のクールタイムを計算
	private void UpdateCoolTime(){
		// The cooldown only runs once the last tutorial flag is set, and it stops at 0.
		if(App.isTutorial[TutorialController.tutorialMAX]){
			User.GetData("spAttackTimer", ref App.spAttackTimer);
			App.spAttackTimer -= Time.deltaTime;
			if(App.spAttackTimer < 0){
				App.spAttackTimer = 0;
			}
			User.SetData<float>("spAttackTimer",App.spAttackTimer);
		}
	}

	//ブーストのタイマーを計算
	private void UpdateBoost() {
		// The boost timer is loaded, counted down by the frame time, and saved each frame.
		User.GetData("boostTimer", ref App.boostTimer);
		User.GetData("prodBoostSpeed", ref App.prodBoostSpeed);
		if (App.boostTimer > 0) {
			App.boostTimer -= Time.deltaTime;
			// When the boost runs out, the multiplier is reset to 1 and the speed is summed again.
			if (App.boostTimer <= 0) {
				App.isUpdatedCharaSpeed = false;
				App.prodBoostSpeed = 1;
			}
		}
		User.SetData<float>("boostTimer",App.boostTimer);
		User.SetData<BigDecimal>("prodBoostSpeed",App.prodBoostSpeed);
	}

	//プロデュースのスピードを計算
	private void UpdateProdSpeed() {
		// The sum is rebuilt only after isUpdatedCharaSpeed has been cleared, for example when the
		// boost ends.
		if(App.isUpdatedCharaSpeed){return;}

		var totalSpeed = (BigDecimal)0;//小数点対応
		// Starts at index 1, so the first character, which sets tap damage, adds nothing. Negative
		// speeds are skipped. For speeds [x, 2, 3, -1] and a boost of 2, the result is (2+3)*2 =
		// 10.
		for(int i=1;i<App.charaSpeed.Length;i++){
			if(App.charaSpeed[i] < 0){continue;}
			totalSpeed += App.charaSpeed[i];
		}

		User.GetData("prodSpeed", ref App.prodSpeed);
		App.prodSpeed = totalSpeed * App.prodBoostSpeed;
		User.SetData<BigDecimal>("prodSpeed",App.prodSpeed);
		App.isUpdatedCharaSpeed = true;
	}

	//味方のHPを減らす
	private void UpdateFriendHP() {
		if(App.isTutorial == null) {
			return;
		}
		if(TutorialController.instance == null) {
			return;
		}
		if(!App.isTutorial[TutorialController.tutorialMAX]) {
			return;
		}

		// Friend HP drains at 4 per second, and the result of AddHurt becomes the game-over flag.
		App.isGameOverAnim = App.AddHurt(-4*Time.deltaTime);
	}

	//ダメージアニメーション
	private void UpdateEnemyHP() {
		if(!App.isTutorial[TutorialController.tutorialMAX]) {
			return;
		}
		// Damage per frame is prodSpeed times the frame time; for example, 50 at 0.02 s deals 1.
		var damage = (float)App.prodSpeed * Time.deltaTime;
		App.isClearAnim = App.AddDamage(-damage,false);

		// highDamage keeps the largest damage dealt in a single frame.
		if(damage>App.highDamage) {
			User.GetData("highDamage", ref App.highDamage);
			App.highDamage = damage;
			User.SetData<BigDecimal>("highDamage",App.highDamage);
		}

		// Marks the enemy slot as destroyed once AddDamage reports the clear.
		if(App.isClearAnim){App.battleDestroyMap[App.ENEMY_POSITION_ID] = 1;}
	}
}
