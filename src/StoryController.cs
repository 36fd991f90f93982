/*
 * Runs a story script line by line. Compile fetches stage<N>.txt from the server under the
 * language root, falls back to a Resources text asset, and sets a flag in command for each tag the
 * line contains. Interpretation acts on the first set flag in a fixed order, or turns a line
 * without those tags into message text that Compile types out one character per displaySpeed
 * seconds. A message box click during typing shows the rest at once, and PostInterpretation then
 * waits for a click when the line contains [l]. StoryInit starts a run and counts views; StoryEnd
 * removes images, stops the run and chains story 6 into story 7.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SylaRiaFramework;


public class StoryController : MonoBehaviour
{

    // ストーリーコントローラー
    public static StoryController instance;

    // 現在のスキップフラグ
    public bool isSkip;

    [System.NonSerialized]
    public string nextScene = "02.select";

    public float displaySpeed = 0.1f;


    /// <summary>
    /// Lines of the current script after carriage returns are removed.
    /// </summary>
    public string[] parses;

    /// <summary>
    /// Tags are matched as substrings anywhere in a line, and Convert strips all of them from
    /// message text.
    /// </summary>
    string[] commandList = { 
            "[wait]", 
            "[cm]", 
            "[l]", 
            "[p]", 
            "[exit]", 
            "[bg]", 
            "[image]",
            "[imageclear]"
        };

    /// <summary>
    /// One flag per tag for the line being processed; each line overwrites all of them.
    /// </summary>
    Dictionary<string, bool> command = new Dictionary<string, bool>();

    /// <summary>
    /// Search and replace pairs applied in order by Convert; the array needs an even length.
    /// </summary>
    string[] escapes = { "%newline%", "\n" };

    char newline = '\n';

    TextAsset ta;


    Text tm;

    string stockMessage = string.Empty;
    int stockMessageLen = 0;

    /// <summary>
    /// Handle to the running Compile, kept so StoryEnd can stop it.
    /// </summary>
    Coroutine coroutine;

    IEnumerator Interpretation(string parse)
    {
        
        // The first matching flag wins, so a line holding both [wait] and [cm] only waits.
        if (command["[wait]"])
        {
            yield return StartCoroutine(CommandWait(parse));
        }
        else if (command["[cm]"])
        {
            tm.text = string.Empty;
        }
        else if (command["[exit]"])
        {
            StoryController.instance.StoryEnd();
        }
        else if (command["[bg]"])
        {
            yield return StartCoroutine(CommandBackGroundChange(parse));
        }
        else if (command["[image]"])
        {
            yield return StartCoroutine(CommandImage(parse));
        }
        else if (command["[imageclear]"])
        {
            GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryImage");
            foreach (GameObject obj in objects)
            {
                Destroy(obj);
            }
        }
        else
        {
            // A line without these tags becomes text for Compile to type; returning here skips the
            // isSkip reset below.
            stockMessage = Convert(parse);
            stockMessageLen = stockMessage.Length;
            yield break;
        }

        isSkip = false;

    }
    IEnumerator PostInterpretation(string parse)
    {
        // App.isInputWait stays true until the click is consumed in CommandClickWait.
        if (command["[l]"]){
            App.isInputWait = true;
            yield return StartCoroutine(CommandClickWait());
            yield return null;
        }


    }



    //[wait|0.0]
    IEnumerator CommandWait(string src)
    {
        // Example: "[wait]|1.5" waits 1.5 seconds; a missing value returns at once, and a value
        // that does not parse waits 0 seconds.
        string[] param = src.Split('|');

        if (param.Length < 2) yield break;
        float time = 0;
        float.TryParse(param[1], out time);
        yield return new WaitForSeconds(time);
    }

    //[l]
    IEnumerator CommandClickWait()
    {
        // Polls once per frame and consumes the click, so it cannot also advance the next line.
        while (!App.isMesBoxClick)
        {
            yield return null;
        }
        App.isMesBoxClick = false;
        App.isInputWait = false;
    }

    /**image storage=str|name=str|pos=pVector3|rot=pVector4|scale=pVector3;*/

    IEnumerator CommandBackGroundChange(string src)
    {
        // Only the part after the first '|' is used, as a path under Image/ loaded into the
        // bg_stage child.
        string[] param = src.Split('|');


        if (param.Length < 2) yield break;

        param[1] = param[1].Replace("\r", string.Empty);
        SpriteRenderer sr = transform.FindChild("bg_stage").GetComponent<SpriteRenderer>();

        sr.sprite = Resources.Load<Sprite>("Image/" + param[1]);
    }

    /// <summary>
    /// Example: "1,2" gives (1, 2, 0); missing or unparsable components are 0, and an empty string
    /// gives zero.
    /// </summary>
    Vector3 StringToVector3(string str)
    {
        if (str == string.Empty)
        {
            return Vector3.zero;
        }

        string[] values = str.Split(',');

        float x = 0, y = 0, z = 0;


        if (values.Length >= 1)
        {
            float.TryParse(values[0], out x);
        }
        if (values.Length >= 2)
        {
            float.TryParse(values[1], out y);
        }
        if (values.Length >= 3)
        {
            float.TryParse(values[2], out z);
        }

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// The four numbers are used as raw quaternion components, not as angles.
    /// </summary>
    Quaternion StringToQuaternion(string str)
    {
        if (str == string.Empty)
        {
            return Quaternion.identity;
        }

        string[] values = str.Split(',');

        float x = 0, y = 0, z = 0, w = 0;


        if (values.Length >= 1)
        {
            float.TryParse(values[0], out x);
        }
        if (values.Length >= 2)
        {
            float.TryParse(values[1], out y);
        }
        if (values.Length >= 3)
        {
            float.TryParse(values[2], out z);
        }
        if (values.Length >= 4)
        {
            float.TryParse(values[3], out w);
        }

        return new Quaternion(x, y, z, w);
    }

    /// <summary>
    /// An empty string gives white; otherwise missing components, alpha included, become 0.
    /// </summary>
    Color StringToColor(string str)
    {
        if (str == string.Empty)
        {
            return Color.white;
        }

        string[] values = str.Split(',');

        float r = 0, g = 0, b = 0, a = 0;


        if (values.Length >= 1)
        {
            float.TryParse(values[0], out r);
        }
        if (values.Length >= 2)
        {
            float.TryParse(values[1], out g);
        }
        if (values.Length >= 3)
        {
            float.TryParse(values[2], out b);
        }
        if (values.Length >= 4)
        {
            float.TryParse(values[3], out a);
        }

        return new Color(r, g, b, a);
    }

    IEnumerator CommandImage(string src)
    {
        // Parameters are '|'-separated key=value parts; the part holding the tag itself is
        // skipped.
        string[] param = src.Split('|');
        string filepath = string.Empty;
        string name = "image";
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = new Vector3(1, 1, 1);
        Color col = Color.white;

        foreach (var prm in param)
        {
            if (prm == string.Empty) continue;
            if (prm.Length <= 1) continue;


            // Keys are found with IndexOf and tested in this order, so the first key contained in
            // a part decides how it is read.
            if (prm.IndexOf("storage=") >= 0)
            {
                filepath = prm.Replace("storage=", string.Empty);
            }
            else if (prm.IndexOf("name=") >= 0)
            {
                name = prm.Replace("name=", string.Empty);
            }
            else if (prm.IndexOf("pos=") >= 0)
            {
                pos = StringToVector3(prm.Replace("pos=", string.Empty));
            }
            else if (prm.IndexOf("rot=") >= 0)
            {
                rot = StringToQuaternion(prm.Replace("rot=", string.Empty));
            }
            else if (prm.IndexOf("scale=") >= 0)
            {
                scale = StringToVector3(prm.Replace("scale=", string.Empty));
            }
            else if (prm.IndexOf("color=") >= 0)
            {
                col = StringToColor(prm.Replace("color=", string.Empty));
            }
            else
            {
                // Any unknown part aborts the whole command after logging, before any object is
                // created or changed.
                if (prm.IndexOf("[image]") >= 0) continue;

                Debug.Log("文法エラー [image]:" + prm + "/len:" + prm.Length);
                yield break;
            }
        }



        GameObject targetObj = null;

        // An existing StoryImage with the same name is updated instead of creating a duplicate.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryImage");
        foreach (GameObject obj in objects)
        {
            if (obj.name == name)
            {
                targetObj = obj;
                break;
            }
        }

        if (targetObj == null)
        {
            targetObj = new GameObject();
            SpriteRenderer srChara = targetObj.AddComponent<SpriteRenderer>();

            // pos is relative to the controller, shifted right by half the screen width and down
            // by half the screen height, with z set to -6.
            targetObj.transform.position = pos + transform.position + new Vector3(CameraUtility.gameScreenWidth / 2, -CameraUtility.gameScreenHeight / 2, -6f);
            targetObj.transform.rotation = rot;
            targetObj.transform.localScale = scale;
            filepath = filepath.Replace("\r", string.Empty);
            Debug.Log("Image/" + filepath);

            srChara.sprite = Resources.Load<Sprite>("Image/" + filepath);
            srChara.color = col;
            targetObj.name = name;
            // The tag lets [imageclear] and StoryEnd find and destroy the image.
            targetObj.tag = "StoryImage";
            targetObj.transform.parent = transform;
        }
        else
        {


            SpriteRenderer srChara = targetObj.GetComponent<SpriteRenderer>();

            targetObj.transform.position = pos + transform.position + new Vector3(CameraUtility.gameScreenWidth / 2, -CameraUtility.gameScreenHeight / 2, -6f);
            targetObj.transform.rotation = rot;
            targetObj.transform.localScale = scale;
            filepath = filepath.Replace("\r", string.Empty);
            // If no storage is given, the existing sprite is kept and only the transform and
            // colour change.
            if (filepath.Length >= 1)
            {
                srChara.sprite = Resources.Load<Sprite>("Image/" + filepath);
            }
            srChara.color = col;
            

        }



    }
    void Awake()
    {
        Singleton();
    }

    /**
    *   画面遷移
    */
    public void StoryEnd()
    {
        // Clears the story flag and returns through CameraUtility before removing images.
        App.isStoryModeAnim = false;
        CameraUtility.instance.BackTrans();

        GameObject[] objects = GameObject.FindGameObjectsWithTag("StoryImage");
        foreach (GameObject obj in objects)
        {
            Destroy(obj);
        }

        StopCoroutine(coroutine);
        Debug.Log("セレクトストーリーID:" + App.selectStoryID);
        // Story 6 is followed directly by story 7: the run is restarted with id 7 and
        // StoryModeScene is loaded.
        if (App.selectStoryID == 6)
        {
            App.selectStoryID = 7;
               Debug.Log("エンディングID:" + App.selectStoryID);
            StoryController.instance.StoryInit(App.selectStoryID);
            CameraUtility.instance.SceneTrans("StoryModeScene");
        }



    }

    /// <summary>
    /// Loads user data into App, bumps the view count for the id and writes it back before starting
    /// Compile. A count at or below 0 becomes 1.
    /// </summary>
    public void StoryInit(int selectStoryID)
    {
        App.isStoryModeAnim = true;


        int num = selectStoryID;
        App.selectStoryID = selectStoryID;
        UserDataManager.instance.UserToApp();
        if (App.cntLookedStory[App.selectStoryID] <= 0)
        {
            App.cntLookedStory[App.selectStoryID] = 1;
        }
        else
        {
            App.cntLookedStory[App.selectStoryID]++;
        }
        UserDataManager.instance.AppToUser();

        // Only the file number is clamped: StoryInit(0) counts a view for id 0 but plays stage1.
        if (num <= 0) num = 1;

        coroutine = StartCoroutine(Compile(num));
       

    }

    IEnumerator Compile(int stageNum)
    {

        // Adds each flag on the first run and resets it to false on later runs.
        foreach (var commandName in commandList)
        {
            if (command.ContainsKey(commandName))
            {
                command[commandName] = false;
            }
            else
            {
                command.Add(commandName, false);
            }

        }

       tm = GetComponentInChildren<Text>();

        tm.text = string.Empty;

        stockMessage = string.Empty;
        stockMessageLen = 0;
        string src = string.Empty;

        //ファイルの存在チェック
        using (var www = new WWW(Server.APP_ROOT + "/" + App.LANGUAGE_ROOT + "/storytext/stage" + stageNum + ".txt"))
        {
            yield return www;

            // A failed request falls back to Resources/<language>/storytext/stage<N>; if that is
            // missing too, the story ends.
            if (www.error != null)
            {
                //存在しないためローカルから取得
                TextAsset ta = Resources.Load<TextAsset>(App.LANGUAGE_ROOT + "/storytext/stage" + stageNum);

                if (ta == null)
                {
                    Debug.Log("Not Found Text : StoryController : stage" + stageNum + ".txt");
                    StoryEnd();
                    yield break;
                }
                src = ta.text;
            }
            else
            {
                src = www.text;
            }
        }


        // Carriage returns are dropped first, so Windows line endings split the same way as '\n'
        // ones.
        parses = src.Replace("\r", string.Empty).Split(newline);

        //ストーリーを1行1行読み込んで、処理の判定、表示する文字列が返ってくる
        foreach (var parse in parses)
        {

            foreach (var commandName in commandList)
            {
                if (parse.IndexOf(commandName) != -1)
                {
                    command[commandName] = true;
                }
                else
                {
                    command[commandName] = false;
                }
            }


            // Cleared before Interpretation so a command line types nothing.
            stockMessage = string.Empty;
            stockMessageLen = 0;
            yield return StartCoroutine(Interpretation(parse));

            //吐き出された文字列を1文字ずつ描画する
            for (int i = 0; i < stockMessageLen; i++)
            {

                tm.text += stockMessage.Substring(i, 1);

                // On the last character, a pending click sets isSkip and is consumed.
                if (i == stockMessageLen - 1)
                {

                    if (App.isMesBoxClick)
                    {

                        isSkip = true;
                        App.isMesBoxClick = false;
                    }



                }
                else if (i != 0)
                {

                    // On a middle character, a click appends all remaining characters at once. For
                    // example, with length 5 and a click seen at i = 2, characters 3 and 4 are
                    // added, i becomes 5 and the loop ends after this wait.
                    if (App.isMesBoxClick)
                    {
                        App.isMesBoxClick = false;
                        i++;
                        while (i < stockMessageLen)
                        {
                            tm.text += stockMessage.Substring(i, 1);
                            i++;
                        }
                    }
                }
                else
                {
                    // At the first character, any pending click is discarded, so a click made
                    // before typing began does not skip the line.
                    App.isMesBoxClick = false;
                }
                yield return new WaitForSeconds(displaySpeed);

            }
            // Runs after typing so that [l] waits for a click once the whole text is shown.
            yield return StartCoroutine(PostInterpretation(parse));

        }

        yield break;
    }

    /// <summary>
    /// A second controller destroys itself and the first one stays the reference.
    /// </summary>
    void Singleton()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Example: "Hello%newline%World[l]" becomes "Hello\nWorld" before App.Rep. With an odd-length
    /// escapes array, the text is returned with only the tags removed and App.Rep not applied.
    /// </summary>
    string Convert(string src)
    {
        foreach (var element in commandList)
            src = src.Replace(element, string.Empty);

        if (escapes.Length % 2 == 1)
        {
            Debug.LogError("escapesの設定がおかしい");
            return src;
        }
        for (int i = 0; i < escapes.Length; i += 2)
        {
            src = src.Replace(escapes[i], escapes[i + 1]);
        }

        src = App.Rep(src);

        return src;

    }

}
