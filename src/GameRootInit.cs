using UnityEngine;
using System.Collections;
using System.IO;
using SylaRiaFramework;

public partial class GameRoot : MonoBehaviour {

	// tables, saved game and server settings, then the home scene once the loading screen is done
	private IEnumerator Init () {
		// the cached language text first, so that the download is checked against it
		var langCache = Application.persistentDataPath + "/" + App.LANGUAGE_ROOT + "/" + App.LANGUAGE_ROOT + ".txt";
		if(File.Exists(langCache)){
			LoadLanguageCSV(File.ReadAllText(langCache));
		}
		yield return StartCoroutine(LoadCSV());
		InitAppData();

		// saved game
		User.Load();
		UserDataManager.instance.UserToApp();
		App.LoadFloorData();
		// each owned character stands on its place, as its first purchase put it
		for(int id=0;id<App.charaNum.Length && id<App.ENEMY_POSITION_ID;id++){
			if(App.charaNum[id] > 0){
				App.battleCharaMap[id] = id + 1;
			}
		}

		// server-bound settings
		using (WWW www = new WWW(Server.APP_ROOT + "/bind.txt")){
			yield return www;
			if(www.error != null){
				Debug.Log("bind load failed");
			}else{
				Server.LoadBind(www.text);
			}
		}
		yield return StartCoroutine(ServerManager.instance.GetNowTime(null));
		yield return StartCoroutine(ServerManager.instance.ServerToLocal());

		foreach (Transform child in transform){
			child.gameObject.SetActive(true);
		}
		App.BOSS = GameObject.Find("BOSS").FindDeep("Image");
		App.MY_CHARA = new GameObject[App.ENEMY_POSITION_ID];
		for(int i=0;i<App.MY_CHARA.Length;i++){
			App.MY_CHARA[i] = GameObject.Find("Chara_" + i).FindDeep("Image");
		}

		// the loading screen starts on isInit and clears isLoadingAnim when its archives are in
		while(LoadingScene.instance == null){
			yield return null;
		}
		App.isLoadingAnim = true;
		App.isInit = true;
		isGameRoot = true;
		while(App.isLoadingAnim){
			yield return null;
		}
		CameraUtility.instance.SceneTrans("HomeScene");
	}
}
