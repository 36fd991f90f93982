/*
 * Downloads a list of zip archives in numbered slices and unzips each one, while a singleton
 * loading overlay shows up to eight progress hearts and a "done/total" slice counter. Start keeps
 * only the first instance alive across scenes and starts LoadProcess with three archive names. For
 * each archive, LoadProcess waits for App.isInit, reads the slice count through LoadSlice, and
 * hands slice requests to ServerManager.Download from the highest slice number down. Between steps
 * it polls ServerManager.instance.status each frame: it waits while status is 1, and status 2
 * skips the remaining slices and the unzip for that archive. When all archives are done,
 * App.isLoadingAnim is cleared and the LoadingRoot object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SylaRiaFramework;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour
{

    private SpriteRenderer sr;
    private Rect rect;

    private string nowloadFile = string.Empty;

    private SpriteRenderer progressBar;
    private Text showDownloadZIPText;
    private Text annotationText;

    private string[] animationFile;
    private string[] screenshot;
    private string[,] sharemes;
    private int[,] splitcnt;
    private int splitcounter;

    /// <summary>
    /// Counts the slices accepted during the first download pass; the on-screen fraction leaves
    /// these out.
    /// </summary>
    private int alreadyLoading;
    /// <summary>
    /// Slice count read from slice.txt; it stays 0 when the request fails or the text is not a
    /// number, and then both download loops are skipped for that archive.
    /// </summary>
    private int splitMAX;

    public static LoadingScene instance = null;
    void Start()
    {

        // A second overlay destroys itself, so only the first one downloads and survives scene
        // loads.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            showDownloadZIPText = transform.FindDeep("ShowDownloadZIP").GetComponent<Text>();
            annotationText = transform.FindDeep("Annotation").GetComponent<Text>();

            annotationText.text = App.GetLang("download_annotation");

            App.isLoadingAnim = false;
            StartCoroutine(LoadProcess(new string[]{"se","icon","item_popup"}));

        }
    }
    /// <summary>
    /// Fetches APP_ROOT/zip/&lt;name&gt;/slice.txt and stores its number in both splitMAX and
    /// splitcounter; on an error it only logs.
    /// </summary>
    IEnumerator LoadSlice()
    {

        Debug.Log("Get Slice Data:" + SylaRiaFramework.Server.APP_ROOT + "/zip/" + nowloadFile + "/slice.txt");

        using (var www = new WWW(SylaRiaFramework.Server.APP_ROOT + "/zip/" + nowloadFile + "/slice.txt"))
        {
            yield return www;

            if (www.error != null)
            {
                Debug.Log(www.error + " " + SylaRiaFramework.Server.APP_ROOT + "/zip/" + nowloadFile + "/slice.txt");
            }
            else
            {
                // TryParse leaves splitMAX at 0 when the text does not parse.
                int.TryParse(www.text, out splitMAX);
                splitcounter = splitMAX;
                App.isLoadingAnim = true;

                Debug.Log("slice:" + splitcounter);
            }
        }
    }

    private void DispGage()
    {
        // Maps progress to a number of lit hearts: progress 0.5 gives (int)350 / 100 + 1 = 4
        // hearts, progress 0 gives 1 and progress 1.0 gives 8.
        int cnt = (int)(ServerManager.instance.progress * 700.0f) / 100 + 1;

        // Hearts load_gageheart1 to load_gageheart8 are switched on up to cnt and off above it.
        for (int i = 1; i <= 8; i++)
        {
            if (i > cnt)

                transform.FindDeep("load_gageheart" + i).GetComponent<Renderer>().enabled = false;
            else

                transform.FindDeep("load_gageheart" + i).GetComponent<Renderer>().enabled = true;
        }
    }

    public IEnumerator LoadProcess(string[] zipname)
    {
        Debug.Log("Start LoadProcess");
        while (!App.isInit)
        {
            yield return null;
        }
        Debug.Log("Inited");

        // Reuses an existing LoadingRoot child or builds one from the prefab; it is destroyed
        // after the last archive.
        var root = transform.FindDeep("LoadingRoot");
        if (root == null)
        {
            root = Util.CreateGameObject("Prefab/LoadingRoot", "LoadingRoot", transform);
        }

        for (int i = 0; i < zipname.Length; i++)
        {
            // Counters are reset per archive so values from the previous archive do not leak into
            // the next.
            splitcounter = 0;
            splitMAX = 0;
            alreadyLoading = 0;

            nowloadFile = zipname[i];


            yield return StartCoroutine(LoadSlice());

            DispGage();

            bool isDownload = false;

            while (ServerManager.instance.status == 1)
            {
                yield return null;
            }

            Debug.Log("Start Download Zip");

            // First pass: requests one slice per frame and keeps going only while Download accepts
            // it and status is still 0 after the frame; the first refusal or status change ends
            // the pass.
            for (int cnt = 0; cnt < splitMAX; cnt++)
            {


                isDownload = false;

                if (splitcounter > 0)
                {
                    // The slice number passed is splitcounter, so slices are requested from
                    // splitMAX down to 1.
                    isDownload = ServerManager.instance.Download(SylaRiaFramework.Server.APP_ROOT + "/zip/" + nowloadFile + "/" + nowloadFile, nowloadFile, "zip", 10.0f, splitcounter);
                    if (isDownload)
                    {
                        splitcounter--;
                    }

                }

                DispGage();

                yield return null;


                if (ServerManager.instance.status == 0 && isDownload)
                {
                    alreadyLoading++;
                }
                else
                {
                    break;
                }
            }


            Debug.Log("Already Loading:" + alreadyLoading);

            while (ServerManager.instance.status == 1)
            {
                yield return null;
            }
            if (ServerManager.instance.status != 2)
            {

                // Second pass: retries the same slice every frame until Download accepts it, then
                // moves to the next lower number.
                while (splitcounter > 0)
                {
                    bool isDownloaded = ServerManager.instance.Download(SylaRiaFramework.Server.APP_ROOT + "/zip/" + nowloadFile + "/" + nowloadFile, nowloadFile, "zip", 10.0f, splitcounter);

                    DispGage();

                    yield return null;

                    if (!isDownloaded)
                    {
                        continue;
                    }

                    splitcounter--;

                    // Example: splitMAX 5 and alreadyLoading 2; once splitcounter drops to 2,
                    // bunbo is 3 and bunsi is 1, shown as "1/3". A zero in either part is shown as
                    // 1.
                    int bunbo = splitMAX - alreadyLoading;
                    int bunsi = splitMAX - splitcounter - alreadyLoading;
                    if (bunbo == 0) bunbo = 1;
                    if (bunsi == 0) bunsi = 1;
                    showDownloadZIPText.text = string.Empty + bunsi + "/" + bunbo;

                    yield return null;
                }
                while (ServerManager.instance.status == 1)
                {
                    yield return null;
                }

                Debug.Log("Unzip");

                // Unzips persistentDataPath/zip/<name>.zip, passing the slice count.
                Zipper.UnZip(Application.persistentDataPath + "/zip/" + nowloadFile + ".zip", splitMAX);
            }

                    Debug.Log("Complete Download ZIP");
        }

        App.isLoadingAnim = false;


        Debug.Log("loading end");

        Destroy(root);
    }




}
