/*
 * Handles the app leaving and returning to the foreground, and credits time spent away. On pause
 * it saves the server time in App.oldResumeTimer and schedules a repeating local notification
 * under a random ID. On resume it cancels that notification and refetches server time, and only if
 * that succeeds it runs OnBackGroundCalc. That method measures the gap between the saved and new
 * times, shortens the saved special-attack cooldown by it, and adds floor-based gold with a dialog
 * when the absence is long enough.
 */
using UnityEngine;
using System;
using System.Text;
using SylaRiaFramework;
using SylaRiaFramework.Sample;

public class BackGroundManager : MonoBehaviour {

    private string param = string.Empty;
    bool isInit;
    int intervalCalc;
    BigDecimal backgroundSpeed;
    public bool isCalced;
    static int notifyCnt = 0;
    /// <summary>
    /// Static, so the resume branch cancels the same notification that the pause branch scheduled.
    /// </summary>
    static int rndNotifyID;
    // Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
        int i;
        i = 0;
        StringBuilder sb = new StringBuilder();
        string[] keyname = new string[]{"mes_statusbar_", "mes_title_", "mes_subtitle_"};
        for (int j = 0; j<keyname.Length;j++) {
            i = 0;
            // Reads numbered keys from 0 upward and stops at the first one with no text; e.g.
            // mes_title_0 and mes_title_1 found, mes_title_2 missing, gives two entries.
            while (SylaRiaFramework.App.GetLang(keyname[j] + i) != string.Empty)
            {
                sb.Append(keyname[j] + i +":"+ SylaRiaFramework.App.GetLang(keyname[j] + i) + ",");
                i++;
            }
        }
        param = sb.ToString();
        Debug.Log("--param:" + param);

        isInit = false;
	}

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause:" + pauseStatus);

        long start = 0;
        // If a setting does not parse, TryParse leaves it 0.
        long.TryParse(SylaRiaFramework.App.GetLang("notification_start_time"), out start);
        long repeat = 0;
        long.TryParse(SylaRiaFramework.App.GetLang("repeating_interval"), out repeat);

        if (pauseStatus)
        {
            long.TryParse(ServerManager.instance.time, out App.oldResumeTimer);
            Debug.Log("resumeTimer:" + App.oldResumeTimer);
            // The upper bound is exclusive, so IDs run from 0 to 65534.
            rndNotifyID = UnityEngine.Random.Range(0,65535);
            Color32 notifycolor = new Color32(0xff, 0x44, 0x44, 0xff);
            Debug.Log("Send LocalNotification:"+rndNotifyID);
            LocalNotification.SendRepeatingNotification(rndNotifyID, start, repeat, SylaRiaFramework.App.GetLang("mes_title_0"), SylaRiaFramework.App.GetLang("mes_subtitle_0"), notifycolor, true, true, true, string.Empty);
        }
        else
        {
            Debug.Log("Cancel LocalNotification:"+rndNotifyID);
            LocalNotification.CancelNotification(rndNotifyID);
            // The calculation runs inside the callback so it reads the refreshed ServerManager
            // time, not the time saved at pause.
            StartCoroutine(ServerManager.instance.GetNowTime((res2) =>
                {
                    if (res2)
                    {
                        OnBackGroundCalc();
                    }
                }));
            ReviewManager.instance.CheckPoint_Pause();
            TapjoyLib.instance.GetTapPoints();
            StartCoroutine(ServerManager.instance.Renew());
        }
    }

    void OnBackGroundCalc()
    {
        // Zero or less means no pause time was saved, so nothing is credited.
        if (App.oldResumeTimer <= 0)
        {
            return;
        }
        long nowTime;
        // If the server time fails to parse, no time is taken to have passed.
        if (!long.TryParse(ServerManager.instance.time, out nowTime))
        {
            nowTime = App.oldResumeTimer;
        }

        Debug.Log("now:" + nowTime + "\nold:" + App.oldResumeTimer + "\n");

        //cooltime
        User.GetData<float>("spAttackTimer", ref App.spAttackTimer);
        Debug.Log("cooltimeが:"+App.spAttackTimer+"から"+(App.spAttackTimer - Mathf.Abs(nowTime-App.oldResumeTimer)));
        // The gap passes through Mathf.Abs as a float, so a server clock that moved backwards
        // still shortens the cooldown; the result is clamped at zero.
        App.spAttackTimer -= Mathf.Abs(nowTime - App.oldResumeTimer);
        if(App.spAttackTimer <= 0) {
            App.spAttackTimer = 0;
        } 
        User.SetData("spAttackTimer", App.spAttackTimer);
        

        //prodGold
        long start = 0;
        long.TryParse(SylaRiaFramework.App.GetLang("notification_start_time"), out start);
        long repeat = 0;
        long.TryParse(SylaRiaFramework.App.GetLang("repeating_interval"), out repeat);

        if (Mathf.Abs((nowTime - App.oldResumeTimer)) < start)
        {
            return;
        }
        long offlineCnt = 0;
        // Example: 3600 s away with a 600 s interval gives 6 - 1 = 5, and the reward is gold times
        // 6. Without a repeat interval the reward is gold once.
        if (repeat > 0)
        {
            offlineCnt = (long)(Mathf.Abs(nowTime - App.oldResumeTimer) / repeat) - 1;
        }

        // An absence shorter than one interval gives -1 here; e.g. 300 s with a 600 s interval is
        // clamped to 0, so gold is paid once.
        if (offlineCnt < 0)
        {
            offlineCnt = 0;
        }
        BigDecimal exp = Calc.GetEnemyGold(App.floor) * new BigInteger(offlineCnt + 1);

        //バックグラウンド時に発生した報酬
        if (exp > 0)
        {
            SylaRiaFramework.App.AddProd(exp);
            DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
            // The gold was already added above, so the empty dialog callback changes nothing about
            // the reward.
            DialogManager.instance.ShowSubmitDialog(string.Format(App.GetLang("get_prod_mes"), BigDecimal.DecimalToString(exp)), (res) =>
                {

                });
        }
    }

}
