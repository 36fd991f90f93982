/*
 * Turns taps and clicks into game actions. Update() handles objects queued in App.uiEventTouchObj
 * first. It then sends one pointer to SingleTouch() or two or more touches to MultiTouch(). Each
 * raycasts in 2D and stores the hit in obj, objname and root. A press followed by a release on the
 * same object calls the handler for App.sceneName through sceneMap. The home handler offers the
 * tap to Footer() and every popup handler, and each one acts only if root's parent carries its own
 * name. Purchases and rewards are written to the User store through GetResultItem(), with server
 * syncs around spending the chip currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SylaRiaFramework;

/// <summary>
/// UIのイベント処理.
/// </summary>
public class InputManager : MonoBehaviour
{
    /// <summary>
    /// The object hit by the current press. MultiTouch overwrites it with a touch's slot before
    /// each behaviour call, because TouchBeginBehaviour and TouchEndBehaviour only read this field.
    /// </summary>
    public GameObject obj;
    /// <summary>
    /// Name of obj, captured when the press starts; every scene and popup handler branches on this
    /// string.
    /// </summary>
    public string objname;
    /// <summary>
    /// Parent of the touched object. The popup handlers compare root's own parent name to decide
    /// which popup the tap belongs to, and Footer compares root's name itself.
    /// </summary>
    public GameObject root;
    private GameObject console;

    public GameObject uieventObj;

    /// <summary>
    /// Set by TouchBeginBehaviour and read by TouchEndBehaviour, so the alpha restored on release
    /// matches whether it was halved on press.
    /// </summary>
    public bool isNoResponseObj;
    private Ray ray;

    private RaycastHit2D hit;

    private Ray rayUp;

    private RaycastHit2D hitUp;

    /// <summary>
    /// Only objects with these names are tracked per finger in MultiTouch; other hits during a
    /// multi-touch frame are ignored.
    /// </summary>
    [Header("マルチタップ可能なオブジェクト.")] [SerializeField] private string[] MultiTouchObj = {"TouchProd"};

    /// <summary>
    /// Names skipped by the press highlight, so their sprite alpha is neither halved on press nor
    /// reset on release.
    /// </summary>
    [Header("タッチしても半透明にしないオブジェクト.")]
    [SerializeField]
    private string[] NoResponseObj =
    {
        "Filter", "bg_white", "Splash", "bg_story_mes", "TouchProd"
    };

    [Header("タッチ効果音鳴らすオブジェクト.")]
    [SerializeField]
    private string[] TOUCH_SE_ResponseObj =
    {
        "TouchProd"
    };

    [Header("OK効果音鳴らすオブジェクト.")]
    [SerializeField]
    private string[] OK_SE_ResponseObj =
    {
        "bt_share", "bt_review"
    };

    [Header("Cancel効果音鳴らすオブジェクト.")]
    [SerializeField]
    private string[] CANCEL_SE_ResponseObj =
    {
        "bt_close"
    };

    /// <summary>
    /// Whitelist for PermitDestroy: any object whose name is not listed here survives a close
    /// request.
    /// </summary>
    [Header("InputManagerが消してもいいオブジェクト.")]
    [SerializeField]
    private string[] PermitDeleteObj =
    {
        "CharaPopup", "SharePopup", "ShareBoostPopup", "ReviewPopup", "ItemPopup", "NextStagePopup", "GameOverPopup",
        "BossPopup", "Console", "TutorialPopup", "FreePopup", "CharaShopCanvas", "ShopCanvas", "HistoryCanvas"
    };

    private Vector3[] nowTouchPos = new Vector3[10];

    private Dictionary<string, SceneTapHandler> sceneMap;

    public Vector3 nowTouchPosSingle;

    public string nowPopupName;

    /// <summary>
    /// Per-finger slots indexed by the touch's position in Input.touches, capped at 10; each slot
    /// keeps a finger's object, name and parent between its Began and Ended phases.
    /// </summary>
    public GameObject[] multi = new GameObject[10];
    public string[] multiName = new string[10];
    public GameObject[] multiRoot = new GameObject[10];

    /// <summary>
    /// Parameterless handler for one scene; Start fills sceneMap with one per scene name.
    /// </summary>
    private delegate void SceneTapHandler();


    /// <summary>
    /// Counts footer presses across every InputManager instance, since the field is static; Footer
    /// shows an interstitial and resets it to 0 once it reaches the server-set limit.
    /// </summary>
    private static int adCounterOnFooterButton = 0;

    /// <summary>
    /// Destroys obj only when its exact name is in PermitDeleteObj; a null object or an unlisted
    /// name does nothing, so the close handlers can pass App.nowWindowObj or App.nowPopupObj
    /// without checking them first.
    /// </summary>
    private void PermitDestroy(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        bool isPermitted = false;
        foreach (var s in PermitDeleteObj)
        {
            if (s == obj.name)
            {
                isPermitted = true;
                break;
            }
        }

        if (isPermitted)
        {
            // Unity's Destroy takes effect at the end of the current frame, so later handlers in
            // the same dispatch still see the object.
            Destroy(obj);
        }
    }

    private void Start()
    {
        isNoResponseObj = false;
        ray = default(Ray);
        hit = default(RaycastHit2D);
        // Only these four names are keys, and the Dictionary indexer throws KeyNotFoundException
        // for any other App.sceneName when a tap is dispatched.
        sceneMap = new Dictionary<string, SceneTapHandler>();
        sceneMap["HomeScene"] = HomeScene;
        sceneMap["ShopScene"] = ShopScene;
        sceneMap["HistoryScene"] = HistoryScene;
        sceneMap["StoryModeScene"] = StoryModeScene;
    }

    /// <summary>
    /// Runs on press. It dims the sprite unless the name is in NoResponseObj, then plays a sound
    /// for each sound list containing the name. The three sound checks are independent, so a name
    /// listed in several lists plays several sounds.
    /// </summary>
    private void TouchBeginBehaviour()
    {
        isNoResponseObj = false;
        foreach (var s in NoResponseObj)
        {
            if (obj.name == s)
            {
                isNoResponseObj = true;
                break;
            }
        }


        if (!isNoResponseObj)
        {
            var res = obj.GetComponent<SpriteRenderer>();
            if (res)
            {
                var alpha = res.color;
                // Halves the current alpha, e.g. 0.8 becomes 0.4; TouchEndBehaviour later sets it
                // to 1, not back to the old value.
                alpha.a = alpha.a / 2;
                res.color = alpha;
            }
        }

        bool isTouchSE = false;
        foreach (var s in TOUCH_SE_ResponseObj)
        {
            if (obj.name == s)
            {
                isTouchSE = true;
                break;
            }
        }

        if (isTouchSE)
        {
            SoundManager.instance.Play("se/touch.wav");
        }

        bool isOkSE = false;
        foreach (var s in OK_SE_ResponseObj)
        {
            if (obj.name == s)
            {
                isOkSE = true;
                break;
            }
        }

        if (isOkSE)
        {
            SoundManager.instance.Play("se/ok.wav");
        }


        bool isCancelSE = false;
        foreach (var s in CANCEL_SE_ResponseObj)
        {
            if (obj.name == s)
            {
                isCancelSE = true;
                break;
            }
        }

        if (isCancelSE)
        {
            SoundManager.instance.Play("se/cancel.wav");
        }
    }

    private void TouchingBehaviour()
    {
    }

    private void TouchEndBehaviour()
    {
        // Resets the scale of the TouchProd object on release, so any enlargement applied
        // elsewhere during the press does not persist.
        if (objname == "TouchProd")
        {
            obj.transform.localScale = new Vector3(1, 1, 1);
        }

        if (!isNoResponseObj)
        {
            var res = obj.GetComponent<SpriteRenderer>();
            if (res)
            {
                var alpha = res.color;
                alpha.a = 1;
                res.color = alpha;
            }
        }
    }

    /// <summary>
    /// Mouse button 0 drives the single-pointer path; Unity also raises these events for one finger
    /// when touch-to-mouse simulation is on. A press records the hit object, and the scene handler
    /// fires only when the release ray hits the same object.
    /// </summary>
    private void SingleTouch()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // App.isTouchClock is true only on the frame the button goes down; every other frame
            // sets it false.
            App.isTouchClock = true;
            // Clears the previous target first, so a press on empty space leaves obj null and the
            // release does not dispatch.
            obj = null;
            objname = String.Empty;
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            hit = Physics2D.Raycast(ray.origin, ray.direction);
            if (hit)
            {
                obj = hit.collider.gameObject;

                objname = obj.name;
                // A hit object without a parent returns before root is set. This skips
                // TouchBeginBehaviour and also the held and release checks for this frame.
                if (obj.transform.parent == null)
                {
                    return;
                }

                root = obj.transform.parent.gameObject;

                if (obj)
                {
                    nowTouchPosSingle = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    TouchBeginBehaviour();
                }
            }
        }
        else
        {
            App.isTouchClock = false;
        }

        if (Input.GetMouseButton(0))
        {
            if (obj)
            {
                TouchingBehaviour();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // Raycasts again at the release point; a press that slides off its object and is
            // released elsewhere is treated as a cancel.
            rayUp = Camera.main.ScreenPointToRay(Input.mousePosition);
            hitUp = Physics2D.Raycast(rayUp.origin, rayUp.direction);

            if (obj)
            {
                // Restores the highlight before the dispatch below, whether or not the release
                // lands on the same object.
                TouchEndBehaviour();
            }

            if (hitUp)
            {
                if (obj != hitUp.collider.gameObject)
                {
                    obj = null;
                }
                else
                {
                    // Press and release hit the same object, so the tap counts and the handler for
                    // the current scene runs with obj, objname and root still set.
                    sceneMap[App.sceneName]();
                }
            }
            else
            {
                obj = null;
            }
        }
    }

    /// <summary>
    /// Handles two or more touches, up to the first 10. Each finger's object lives in its multi
    /// slot and is copied into the shared fields before each behaviour or dispatch, because the
    /// handlers only read obj, objname and root. The whole pass is bracketed by TimeManager start
    /// and stop calls under the key "MultiTouch".
    /// </summary>
    private void MultiTouch()
    {
        TimeManager.instance.CheckStart("MultiTouch");
        for (int i = 0; i < Input.touches.Length && i < 10; i++)
        {
            Touch touch = Input.touches[i];
            //指が触れたポジション.
            if (touch.phase == TouchPhase.Began)
            {
                App.isTouchClock = true;
                ray = Camera.main.ScreenPointToRay(touch.position);
                hit = Physics2D.Raycast(ray.origin, ray.direction);
                if (hit)
                {
                    bool isMultiTouchObj = false;
                    foreach (var s in MultiTouchObj)
                    {
                        if (hit.collider.gameObject.name == s)
                        {
                            isMultiTouchObj = true;
                            break;
                        }
                    }

                    if (!isMultiTouchObj)
                    {
                        // A hit on an object outside MultiTouchObj leaves this finger's slot
                        // untouched and moves on to the next finger.
                        continue;
                    }

                    multi[i] = hit.collider.gameObject;
                    multiName[i] = multi[i].name;
                    if (multi[i].transform.parent == null)
                    {
                        // As in SingleTouch, a parentless hit is stored in multi[i] but gets no
                        // root and no press behaviour.
                        continue;
                    }

                    multiRoot[i] = multi[i].transform.parent.gameObject;
                    if (multi[i])
                    {
                        obj = multi[i];
                        objname = multiName[i];
                        root = multiRoot[i];
                        nowTouchPosSingle = Camera.main.ScreenToWorldPoint(touch.position);
                        TouchBeginBehaviour();
                    }
                }
            }

            // Moved and Stationary both count as held; the slot is reloaded into the shared
            // fields, since another finger may have overwritten them earlier in this loop.
            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {
                if (multi[i])
                {
                    obj = multi[i];
                    objname = multiName[i];
                    root = multiRoot[i];
                    TouchingBehaviour();
                }
            }

            if (touch.phase == TouchPhase.Ended)
            {
                rayUp = Camera.main.ScreenPointToRay(touch.position);
                hitUp = Physics2D.Raycast(rayUp.origin, rayUp.direction);

                // Restores the highlight for this finger's object before deciding whether the
                // release counts as a tap.
                if (multi[i])
                {
                    obj = multi[i];
                    objname = multiName[i];
                    root = multiRoot[i];
                    TouchEndBehaviour();
                }

                if (hitUp)
                {
                    bool isMultiTouchObj = false;
                    foreach (var s in MultiTouchObj)
                    {
                        if (hitUp.collider.gameObject.name == s)
                        {
                            isMultiTouchObj = true;
                            break;
                        }
                    }

                    if (!isMultiTouchObj)
                    {
                        // When the release lands on an object outside MultiTouchObj, the loop
                        // moves to the next finger and multi[i] keeps its value.
                        continue;
                    }

                    if (multi[i] != hitUp.collider.gameObject)
                    {
                        multi[i] = null;
                    }
                    else
                    {
                        // Same object under press and release for this finger, so the current
                        // scene's handler runs, just as in SingleTouch.
                        sceneMap[App.sceneName]();
                    }
                }
                else
                {
                    multi[i] = null;
                }
            }
        }

        TimeManager.instance.CheckStop("MultiTouch");
    }

    /// <summary>
    /// Runs each frame after App.isInit and while App.isFinish is false. It first consumes any
    /// object queued in App.uiEventTouchObj, then processes raw input.
    /// </summary>
    private void Update()
    {
        if (!App.isInit)
        {
            return;
        }

        if (App.isFinish)
        {
            return;
        }

        // Mirrors the current popup's name for display; the result is an empty string when no
        // popup is open.
        nowPopupName = App.nowPopupObj != null ? App.nowPopupObj.name : String.Empty;


        uieventObj = App.uiEventTouchObj;
        if (uieventObj != null)
        {
            // Names containing "AutoProd" carry a character ID after the prefix, e.g. "AutoProd3"
            // becomes ID 3. If the rest fails to parse, TryParse writes 0 to
            // App.selectPopupCharaID.
            if (uieventObj.name.IndexOf("AutoProd") >= 0)
            {
                App.selectPopupCharaMode = "walk";
                App.selectPopupCharaType = 0;
                int.TryParse(uieventObj.name.Replace("AutoProd", string.Empty), out App.selectPopupCharaID);
                // Defaults to the finished-tutorial flag; IDs 0 and 1 instead take the result of
                // their own tutorial check, so the popup opens if that check passes or the
                // tutorial is complete.
                bool tutorial_flag = App.isTutorial[TutorialController.tutorialMAX];
                if (App.selectPopupCharaID == 0)
                {
                    tutorial_flag = TutorialController.instance.CharaRaionIconTap();
                }
                else if (App.selectPopupCharaID == 1)
                {
                    tutorial_flag = TutorialController.instance.CharaUsagiIconTap();
                }

                if (tutorial_flag)
                {
                    Util.CreatePopup("Prefab/Popup/CharaPopup", "CharaPopup");
                }

                // Clears the queue so the popup is not opened again on the next frame.
                App.uiEventTouchObj = null;
            }
            else if (uieventObj.name.IndexOf("BOSS") >= 0)
            {
                App.selectPopupCharaMode = "walk";
                App.selectPopupCharaType = 1;
                // Boss IDs are shifted by 20, e.g. "BOSS2" gives 22; CharaShare treats IDs of 20
                // or more as bosses and takes the evolution from App.enemyEvo.
                int.TryParse(uieventObj.name.Replace("BOSS", string.Empty), out App.selectPopupCharaID);
                App.selectPopupCharaID += 20;
                Util.CreatePopup("Prefab/Popup/BossPopup", "BossPopup");
                App.uiEventTouchObj = null;
            }
        }


        // Two or more touches go to MultiTouch; otherwise SingleTouch runs, even when there are no
        // touches, so mouse input still works.
        if (Input.touchCount >= 2)
        {
            MultiTouch();
        }
        else
        {
            SingleTouch();
        }
    }

    /// <summary>
    /// Handles one tap on the damage target. The persisted tap counter goes up before any check, so
    /// it also counts taps the tutorial or an animation blocks. Damage is applied only while the
    /// enemy has HP left.
    /// </summary>
    private void TouchProdProcess()
    {
        User.GetData("tapCnt", ref App.tapCnt);
        App.tapCnt += 1;
        User.SetData("tapCnt", App.tapCnt);
        if (!TutorialController.instance.TouchProd())
        {
            return;
        }

        if (App.isClearAnim || App.isGameOverAnim || !App.isTouchAble || App.isStageStartAnim)
        {
            return;
        }

        if (App.enemyHP > 0)
        {
            // App.AddDamage's return value becomes App.isClearAnim, which the guard above uses to
            // refuse further taps while the clear animation runs.
            App.isClearAnim = App.AddDamage(-App.touchPower, true);
            // App.touchPower is reloaded from the User store after the hit, and the reloaded value
            // is used for the record check and the displayed number.
            User.GetData("touchPower", ref App.touchPower);

            User.GetData("highDamage", ref App.highDamage);
            if (App.touchPower > App.highDamage)
            {
                App.highDamage = App.touchPower;
                User.SetData("highDamage", App.highDamage);
            }

            var spSize = App.BOSS.GetComponent<SpriteRenderer>().sprite.bounds.center;
            // Places the damage text relative to the boss sprite, e.g. boss at (300,500) with
            // bounds center (10,40) gives (350,630). The random range below then jitters x in
            // 330–370 and y in 610–650 at z -6.
            var pos = App.BOSS.transform.position + new Vector3(-spSize.x, spSize.y) + new Vector3(60, 90);
            DamageDisp.instance.Init("-" + App.touchPower.DecimalToString(),
                new Vector3(UnityEngine.Random.Range(pos.x - 20, pos.x + 20),
                    UnityEngine.Random.Range(pos.y - 20, pos.y + 20), -6));
            App.isTouchAnim = true;
        }
    }

    /// <summary>
    /// Dispatch for the home scene. Footer and every popup handler are offered the same tap, and
    /// each returns at once unless root's name or root's parent's name matches its own. The
    /// window-close rules come next, then the TouchProd and EffectGage actions.
    /// </summary>
    private void HomeScene()
    {
        Footer();


        // A close button while a window is open, no popup is on top and the tutorial is finished
        // closes the window. PermitDestroy still ignores windows whose names are not in
        // PermitDeleteObj.
        if (App.nowWindowObj != null && App.nowPopupObj == null && objname == "bt_close" &&
            App.isTutorial[TutorialController.tutorialMAX])
        {
            PermitDestroy(App.nowWindowObj);
        }

        CharaPopup();
        SharePopup();
        NextStagePopup();
        GameOverPopup();
        BossPopup();
        ItemPopup();
        ReviewPopup();
        FreePopup();
        ShareBoostPopup();

        // Unlike ShopCanvas and HistoryCanvas below, closing CharaShopCanvas also requires the
        // tutorial to be finished.
        if (objname == "bt_close" && root.name == "CharaShopCanvas" && App.isTutorial[TutorialController.tutorialMAX])
        {
            PermitDestroy(App.nowWindowObj);
        }

        if (objname == "bt_close" && root.name == "ShopCanvas")
        {
            PermitDestroy(App.nowWindowObj);
        }

        if (objname == "bt_close" && root.name == "HistoryCanvas")
        {
            PermitDestroy(App.nowWindowObj);
        }


        if (objname == "TouchProd")
        {
            TouchProdProcess();
        }
        else if (objname =="EffectGage")
        {
            // When the tutorial's special-attack step accepts this press, the code shows the full
            // HP as damage but passes -enemyHP + 1 to App.AddDamage, e.g. -499 for 500 HP, and
            // skips the normal special attack.
            if(TutorialController.instance.SPAttackPush())
            {
           
                var spSize = App.BOSS.GetComponent<SpriteRenderer>().sprite.bounds.center;
                var pos = App.BOSS.transform.position + new Vector3(-spSize.x, spSize.y) + new Vector3(60, 90);
                DamageDisp.instance.Init("-" + App.enemyHP.DecimalToString(),
                    new Vector3(UnityEngine.Random.Range(pos.x - 20, pos.x + 20),
                        UnityEngine.Random.Range(pos.y - 20, pos.y + 20), -6));
                App.AddDamage(-App.enemyHP+(BigDecimal)1,false);
                return;
            }

            if (!App.isTouchAble)
            {
                return;
            }

            if (App.isClearAnim || App.isGameOverAnim)
            {
                return;
            }

            if (App.enemyHP > 0)
            {
                // Reloads the timer and the damage record before changing them, so the values
                // written back below start from the User store.
                User.GetData("spAttackTimer", ref App.spAttackTimer);
                User.GetData("highDamage", ref App.highDamage);
                // Setting the timer to App.spAttackMax restarts the special-attack countdown; the
                // value is persisted at once below.
                App.spAttackTimer = App.spAttackMax;
                App.isEffectAnim = true;
                var spAttack = Calc.DamageSPAttackToEnemy();
                if (spAttack > App.highDamage)
                {
                    App.highDamage = spAttack;
                    User.SetData("highDamage", App.highDamage);
                }

                User.SetData("spAttackTimer", App.spAttackTimer);
                // The damage comes from Calc.DamageSPAttackToEnemy, and the record is raised first
                // when this hit beats App.highDamage.
                App.isClearAnim = App.AddDamage(-spAttack,false);

                var spSize = App.BOSS.GetComponent<SpriteRenderer>().sprite.bounds.center;
                var pos = App.BOSS.transform.position + new Vector3(-spSize.x, spSize.y) + new Vector3(60, 90);
                DamageDisp.instance.Init("-" + spAttack.DecimalToString(),
                    new Vector3(UnityEngine.Random.Range(pos.x - 20, pos.x + 20),
                        UnityEngine.Random.Range(pos.y - 20, pos.y + 20), -6));
            }
        }
    }

    /// <summary>
    /// Public entry point that takes a story number. The story is initialised before the scene
    /// transition starts.
    /// </summary>
    public void OnHistory(int n)
    {
        StoryController.instance.StoryInit(n);
        CameraUtility.instance.SceneTrans("StoryModeScene");
    }

    /// <summary>
    /// Public entry point for an item icon. The recovery capsule item opens the boost prefab and
    /// gates it on its tutorial step; every other item opens the plain item popup only once the
    /// tutorial is finished.
    /// </summary>
    public void OnBuyItem(int n)
    {
        App.selectPopupItemID = n;
        bool tutorial_flag = App.isTutorial[TutorialController.tutorialMAX];
        Debug.Log("itemID:" + App.selectPopupItemID + "/capsuleID:" + App.ItemRecoveryCapsuleID);
        if (App.selectPopupItemID == App.ItemRecoveryCapsuleID)
        {
            tutorial_flag = TutorialController.instance.BoostIconTap();
        }

        if (tutorial_flag)
        {
            if (App.selectPopupItemID == App.ItemRecoveryCapsuleID)
            {
                // The boost prefab gets the name "ItemPopup", the name that ItemPopup() looks for
                // and that PermitDeleteObj allows, so its buttons go through the item purchase
                // path.
                var popup = Util.CreatePopup("Prefab/Popup/BoostPopup", "ItemPopup");
                if (TutorialController.instance.BoostBuy())
                {
                    // During the boost-buying tutorial, buy buttons 2 to 4 lose their collider so
                    // the 2D raycast cannot hit them, and their frames drop to alpha 0.3. Only
                    // button 1 stays tappable.
                    for (int i = 2; i <= 4; i++)
                    {
                        popup.FindDeep("bt_buy_" + i).GetComponent<BoxCollider2D>().enabled = false;
                        popup.FindDeep("bt_buy_" + i).FindDeep("bg_frame").GetComponent<SpriteRenderer>().color =
                            new Color(1, 1, 1, 0.3f);
                    }
                }
            }
            else
            {
                Util.CreatePopup("Prefab/Popup/ItemPopup", "ItemPopup");
            }
        }
    }

    public void OnReview()
    {
        Util.CreatePopup("Prefab/Popup/ReviewPopup", "ReviewPopup");
    }

    public void OnShareBoost()
    {
        Util.CreatePopup("Prefab/Popup/ShareBoostPopup", "ShareBoostPopup");
    }

    public void OnFree()
    {
        Util.CreatePopup("Prefab/Popup/FreePopup", "FreePopup");
    }

    private void ShopScene()
    {
    }

    private void HistoryScene()
    {
    }

    /// <summary>
    /// Story-scene dispatch. Share buttons come first, then a tap on the message box sets
    /// App.isMesBoxClick and the skip button ends the story.
    /// </summary>
    private void StoryModeScene()
    {
        SharePopup();
        if (objname == "bg_story_mes")
        {
            App.isMesBoxClick = true;
        }
        else if (objname == "bt_skip")
        {
            StoryController.instance.StoryEnd();
        }
    }

    /// <summary>
    /// Buttons inside the character popup: buy, the two mode arrows, three share buttons and close.
    /// The buy path spends production currency and then reloads character counts from the User
    /// store.
    /// </summary>
    private void CharaPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "CharaPopup")
        {
            return;
        }

        if (objname == "bt_buy")
        {
            // charaNum values below 0 mark characters that cannot be bought yet; chara[6] holds
            // the purchase limit, with -1 meaning no limit.
            var num = App.charaNum[App.selectPopupCharaID];
            var chara = App.chara[App.selectPopupCharaID];
            int limit = 0;
            // A field that fails to parse leaves limit at 0, so the check below refuses every
            // purchase of that character.
            int.TryParse(chara[6], out limit);
            if (limit == -1)
            {
                limit = int.MaxValue;
            }

            if (num >= 0 && num < limit)
            {
                BigDecimal cost = 0;
                BigDecimal bonus = 0;
                BigDecimal.TryParse(chara[2], ref cost);
                BigDecimal.TryParse(chara[(int)CHARA_CSV.BONUS], ref bonus);
                // The base cost in chara[2] is scaled by Calc.CostChara using the current count
                // and ID. CostCheck then deducts it and applies the reward string in chara[11].
                cost = Calc.CostChara(cost, num, App.selectPopupCharaID);
                if (CostCheck(chara, cost, 11))
                {
                    TutorialController.instance.CharaBuyTap();

                    // GetResultItem wrote the purchase into the User store, so the counts are
                    // reloaded into App.charaNum for IDs up to charaNum_MAX before deciding
                    // unlocks.
                    int maxID = 0;
                    User.GetData("charaNum_MAX", ref maxID);
                    for (int i = 0; i < maxID; i++)
                    {
                        User.GetData("charaNum_" + i, ref App.charaNum[i]);
                    }

                    User.GetData("charaClassNum", ref App.charaClassNum);

                    // Unlock chain: buying ID 10 makes 11 buyable. Buying an ID of 9 or less makes
                    // the next ID buyable (from -1 or less to 0) and moves the one after from -2
                    // or less to -1. For example, counts [1,-1,-2] become [n,0,-1] after buying ID
                    // 0.
                    if (App.selectPopupCharaID == 10)
                    {
                        if (App.charaNum[11] <= -1)
                        {
                            App.charaNum[11] = 0;
                        }
                    }
                    else if (App.selectPopupCharaID <= 9)
                    {
                        if (App.charaNum[App.selectPopupCharaID + 1] <= -1)
                        {
                            App.charaNum[App.selectPopupCharaID + 1] = 0;
                        }

                        if (App.charaNum[App.selectPopupCharaID + 2] <= -2)
                        {
                            App.charaNum[App.selectPopupCharaID + 2] = -1;
                        }
                    }


                    // A count of exactly 1 after the reload means the first copy. It raises
                    // App.charaClassNum and, for IDs below App.ENEMY_POSITION_ID, maps the ID to
                    // ID + 1 in App.battleCharaMap.
                    if (App.charaNum[App.selectPopupCharaID] == 1)
                    {
                        Debug.Log("初めて" + App.selectPopupCharaID + "を購入した.");
                        App.charaClassNum++;


                        if (App.selectPopupCharaID < App.ENEMY_POSITION_ID)
                        {
                            App.battleCharaMap[App.selectPopupCharaID] = App.selectPopupCharaID + 1;
                        }
                    }

                    ReviewManager.instance.CheckPoint_CharaBuy(App.selectPopupCharaID,
                        App.charaNum[App.selectPopupCharaID]);
                    // Writes every reloaded and unlocked count back under its "charaNum_i" key,
                    // then the class count.
                    for (int i = 0; i < maxID; i++)
                    {
                        User.SetData("charaNum_" + i, App.charaNum[i]);
                    }

                    User.SetData("charaClassNum", App.charaClassNum);
                }
                else
                {
                    App.nowPopupObj.SendMessage("NotBuyAnim");
                }
            }
            else
            {
                Debug.Log("制限にひっかかりました:" + num);
                App.nowPopupObj.SendMessage("NotBuyAnim");
            }
        }

        // The arrows step App.selectPopupCharaMode through walk, atk and dead in opposite orders
        // and send a sprite-change message to the popup's bg_chara. The mode persists in App
        // between taps.
        if (objname == "bt_popup_allowL")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "dead";
                    break;
                case "atk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "walk";
                    break;
                case "dead":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "atk";
                    break;
            }
        }
        else if (objname == "bt_popup_allowR")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "atk";
                    break;
                case "dead":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "walk";
                    break;
                case "atk":
                    GameObject.Find("CharaPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "dead";
                    break;
            }
        }

        if (objname == "share_01")
        {
            // The post starts only after CharaShare has downloaded and written chara.png, and
            // App.isPostBoost is set only then. The text key ends in "jp" when App.LANGUAGE_ROOT
            // is "la_JP" and in "en" otherwise.
            StartCoroutine(CharaShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");
            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(CharaShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");
            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(CharaShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                // The LINE post uses the "share_line_text_" keys instead of "share_text_".
                SNSManager.instance.PostToLINE(
                    App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");
            }));
        }else if (objname == "bt_close" && App.isTutorial[TutorialController.tutorialMAX])
        {
            // Closing the character popup waits for the tutorial to finish; BossPopup's close has
            // no such check.
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Boss popup: the same mode arrows and downloaded-image sharing as CharaPopup, but addressed
    /// under BossPopup/AnimRoot, with no buy button and an unconditional close.
    /// </summary>
    private void BossPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "BossPopup")
        {
            return;
        }


        if (objname == "bt_popup_allowL")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "dead";
                    break;
                case "atk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "walk";
                    break;
                case "dead":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "atk";
                    break;
            }
        }
        else if (objname == "bt_popup_allowR")
        {
            switch (App.selectPopupCharaMode)
            {
                case "walk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteAttack");
                    App.selectPopupCharaMode = "atk";
                    break;
                case "dead":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteWalk");
                    App.selectPopupCharaMode = "walk";
                    break;
                case "atk":
                    GameObject.Find("BossPopup/AnimRoot/bg_chara").SendMessage("ChangeSpriteDestroy");
                    App.selectPopupCharaMode = "dead";
                    break;
            }
        }

        if (objname == "share_01")
        {
            StartCoroutine(CharaShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");
            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(CharaShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");
            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(CharaShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(
                    App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/chara.png");
            }));
        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Chip purchase for the boost buttons. The chip count is pulled from the server first so the
    /// comparison uses current data. After the deduction and reward, local data is pushed and
    /// pulled again, and only then does the callback run.
    /// </summary>
    private IEnumerator CostCheckOnBoostPopup(int cost, int bt_buyID, Action<bool> callback)
    {
        yield return StartCoroutine(ServerManager.instance.ServerToLocal());
        if (User.chip >= cost)
        {
            User.chip -= cost;
            // The reward string comes from the localized key "boost_popup_get_N" for the pressed
            // button N and is applied by GetResultItem.
            GetResultItem(App.GetLang("boost_popup_get_" + bt_buyID));
            yield return StartCoroutine(ServerManager.instance.LocalToServer());
            yield return StartCoroutine(ServerManager.instance.ServerToLocal(true));

            callback(true);
        }
        else
        {
            Debug.Log("購入できませんでした." + User.chip + "/" + cost);
            callback(false);
        }
    }

    /// <summary>
    /// Item popup buttons. "bt_buy_N" with N of 1 or more buys boost N with chips; the bare
    /// "bt_buy" buys the selected item. Share buttons post the selected item's thumbnail, and close
    /// needs the finished tutorial.
    /// </summary>
    private void ItemPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "ItemPopup")
        {
            return;
        }

        if (objname.IndexOf("bt_buy") >= 0)
        {
            int bt_buyID = 0;
            int cost = 0;
            // "bt_buy_3" gives ID 3, but the bare "bt_buy" has no prefix to remove, fails to parse
            // and gives 0, which sends it to the item branch below.
            int.TryParse(objname.Replace("bt_buy_", string.Empty), out bt_buyID);
            Debug.Log("bt_buy:" + bt_buyID);
            if (bt_buyID >= 1)
            {
                if (TutorialController.instance.BoostBuy())
                {
                    // While the boost-buying tutorial is active, the purchase costs nothing, yet
                    // it still goes through the server round trip and reward.
                    cost = 0;
                }
                else
                {
                    int.TryParse(App.GetLang("boost_popup_cost_" + bt_buyID), out cost);
                }

                StartCoroutine(CostCheckOnBoostPopup(cost, bt_buyID, boostPopupRes =>
                {
                    if (boostPopupRes)
                    {
                        // A positive App.boostTimer clears App.isUpdatedCharaSpeed after a
                        // purchase.
                        if (App.boostTimer > 0)
                        {
                            App.isUpdatedCharaSpeed = false;
                        }

                        // While tutorial step 11 is done and step 12 is not, the popup stays open
                        // after a successful purchase.
                        if (App.isTutorial[11] && !App.isTutorial[12])
                        {
                        }
                        else
                        {
                            Debug.Log("仮想通貨消費系商品購入後ポップアップ閉じる");
                            PermitDestroy(App.nowPopupObj);
                        }
                    }
                    else
                    {
                        App.nowPopupObj.SendMessage("NotBuyAnim");
                    }
                }));
            }
            else
            {


                if (objname == "bt_buy")
                {
                    BigInteger num = App.itemNum[App.selectPopupItemID];
                    var item = App.item[App.selectPopupItemID];
                    int limit = 0;
                    int type = 0;
                    // Item fields used: [5] the limit (-1 for no limit), [1] the currency type,
                    // [3] the cost and [10] the reward string. A limit that fails to parse stays 0
                    // and blocks the purchase.
                    int.TryParse(item[5], out limit);
                    int.TryParse(item[1], out type);
                    if (limit == -1)
                    {
                        limit = int.MaxValue;
                    }

                    if (num >= 0 && num < limit)
                    {
                        cost = 0;
                        int.TryParse(item[3], out cost);
                        // Types 1 and 2 are paid synchronously from production currency; type 3 is
                        // paid in chips through the server coroutine. Any other type does nothing.
                        if (type == 1 || type == 2)
                        {
                            if (CostCheck(item, cost, 10))
                            {
                                if (App.boostTimer > 0)
                                {
                                    App.isUpdatedCharaSpeed = false;
                                }

                                Debug.Log("生産数消費系商品購入後ポップアップ閉じる");
                                PermitDestroy(App.nowPopupObj);
                            }
                            else
                            {
                                Debug.Log("NotBuyAnim Start:" + App.nowPopupObj.name);
                                App.nowPopupObj.SendMessage("NotBuyAnim");
                            }
                        }
                        else if (type == 3)
                        {
                            StartCoroutine(CostCheck(item, cost, 10, res =>
                            {
                                if (res)
                                {
                                    if (App.boostTimer > 0)
                                    {
                                        App.isUpdatedCharaSpeed = false;
                                    }

                                    if (App.isTutorial[11] && !App.isTutorial[12])
                                    {
                                        /* 何もしない */
                                    }
                                    else
                                    {
                                        Debug.Log("仮想通貨消費系商品購入後ポップアップ閉じる");
                                        PermitDestroy(App.nowPopupObj);
                                    }
                                }
                                else
                                {
                                    App.nowPopupObj.SendMessage("NotBuyAnim");
                                }
                            }));
                        }
                    }
                    else
                    {
                        Debug.Log("制限にひっかかりました:" + num);
                        App.nowPopupObj.SendMessage("NotBuyAnim");
                    }
                }
            }
        }
        else if (objname == "bt_close")
        {
            if (App.isTutorial[TutorialController.tutorialMAX])
            {
                PermitDestroy(App.nowPopupObj);
            }
        }
        else if (objname == "share_01")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToFacebook(
                App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"),
                Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");
        }
        else if (objname == "share_02")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToTwitter(
                App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"),
                Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");
        }
        else if (objname == "share_03")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToLINE(
                App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"),
                Application.persistentDataPath + "/item_popup/item_thum_" + (App.selectPopupItemID + 1) + ".png");
        }
    }

    private void ReviewPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "ReviewPopup")
        {
            return;
        }

        if (objname == "bt_review")
        {
            StartCoroutine(LateReview());
        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Opens the review URL, waits one second, then grants the reward once per device, guarded by
    /// the PlayerPrefs key "is_review".
    /// </summary>
    private IEnumerator LateReview()
    {
        Application.OpenURL(Server.GetBind("review_url"));

        yield return new WaitForSeconds(1f);
        if (PlayerPrefs.HasKey("is_review"))
        {
        }
        else
        {
            PlayerPrefs.SetInt("is_review", 1);
            int chip;
            if (!int.TryParse(Server.GetBind("reviewPoint"), out chip))
            {
                // The reward comes from the server bind "reviewPoint" and falls back to 10 chips
                // when that value is missing or does not parse.
                chip = 10;
            }
            User.chip += chip;
            // Pushes the new chip total and pulls again so local and server data agree.
            yield return StartCoroutine(ServerManager.instance.LocalToServer());
            yield return StartCoroutine(ServerManager.instance.ServerToLocal(true));
        }
    }

    /// <summary>
    /// Share boost popup: posts share_icon.png straight away without downloading anything, and sets
    /// App.isPostBoost before each post.
    /// </summary>
    private void ShareBoostPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "ShareBoostPopup")
        {
            return;
        }

        if (objname == "share_01")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToFacebook(
                App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"), Application.persistentDataPath + "/share_icon.png");
        }
        else if (objname == "share_02")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToTwitter(
                App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"), Application.persistentDataPath + "/share_icon.png");
        }
        else if (objname == "share_03")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToLINE(
                App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"), Application.persistentDataPath + "/share_icon.png");
        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Share popup: posts the image at Img/src.png under the persistent data path; the image is
    /// expected to be there already.
    /// </summary>
    private void SharePopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "SharePopup")
        {
            return;
        }

        if (objname == "share_01")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToFacebook(
                App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"),
                Application.persistentDataPath + "/Img/src.png");
        }
        else if (objname == "share_02")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToTwitter(
                App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"),
                Application.persistentDataPath + "/Img/src.png");
        }
        else if (objname == "share_03")
        {
            App.isPostBoost = true;
            SNSManager.instance.PostToLINE(
                App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                Server.GetBind("share_url"),
                Application.persistentDataPath + "/Img/src.png");
        }
        else if (objname == "bt_close")
        {
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Free popup. free_2 and free_3 make the same call. Close fetches points, starts a server
    /// renew and destroys the popup in the same frame without waiting for the renew.
    /// </summary>
    private void FreePopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "FreePopup")
        {
            return;
        }

        if (objname == "free_1")
        {
            AD_NoahManager.instance.OpenWall();
        }
        else if (objname == "free_2")
        {
            TapjoyLib.instance.GetShowOffers();
        }
        else if (objname == "free_3")
        {
            TapjoyLib.instance.GetShowOffers();
        }
        else if (objname == "bt_close")
        {
            TapjoyLib.instance.GetTapPoints();
            StartCoroutine(ServerManager.instance.Renew());
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Next-stage popup. The share buttons post a downloaded popup image. The next button may open
    /// an unseen story and advances the stage unless a back_floor step is pending.
    /// </summary>
    private void NextStagePopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "NextStagePopup")
        {
            return;
        }

        if (objname == "share_01")
        {
            StartCoroutine(PopupShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(PopupShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(PopupShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(
                    App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
            }));
        }
        else if (objname == "bt_review")
        {
            StartCoroutine(LateReview());
        }
        else if (objname == "bt_next")
        {
            if (App.selectStoryID > 0)
            {
                Debug.Log("ストーリーシーンにとびます");
                // Each story is started automatically only while its App.cntLookedStory entry is 0
                // or less; once seen, the next button just advances.
                if (App.cntLookedStory[App.selectStoryID] <= 0)
                {
                    Debug.Log("まだストーリーをみていない");
                    App.isStoryModeAnim = true;
                    CameraUtility.instance.SceneTrans("StoryModeScene");
                    StoryController.instance.StoryInit(App.selectStoryID);
                }
                else
                {
                    Debug.Log("ストーリーをみている:" + App.cntLookedStory[App.selectStoryID]);
                }
            }


            // GameOverPopup's back_floor path sets App.isNegativeFeedBack. While it stays true,
            // this button reloads the current floor instead of advancing; only the continue path
            // resets it.
            if (App.isNegativeFeedBack)
            {
            }
            else
            {
                User.GetData("stage", ref App.stage);
                User.GetData("floor", ref App.floor);
                User.GetData("stopFloor", ref App.stopFloor);
                // Stage and floor each go up by one and App.stopFloor follows the floor, e.g.
                // stage 3, floor 13 becomes 4, 14, stopFloor 14, all persisted.
                App.stage += 1;
                App.floor += 1;
                App.stopFloor = App.floor;
                User.SetData("stage", App.stage);
                User.SetData("floor", App.floor);
                User.SetData("stopFloor", App.stopFloor);
            }

            App.LoadFloorData();
            App.isNextStageAnim = false;
            // Saves once after the floor data reloads and the animation flag clears, then closes
            // the popup.
            User.Save();
            PermitDestroy(App.nowPopupObj);
        }
    }

    /// <summary>
    /// Game-over popup: downloaded-image sharing, review, next (which may apply a debug warp and a
    /// stage-defined penalty) and continue, which costs chips.
    /// </summary>
    private void GameOverPopup()
    {
        if (root.transform.parent == null)
        {
            return;
        }

        if (root.transform.parent.gameObject.name != "GameOverPopup")
        {
            return;
        }

        if (objname == "share_01")
        {
            StartCoroutine(PopupShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToFacebook(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
            }));
        }
        else if (objname == "share_02")
        {
            StartCoroutine(PopupShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToTwitter(
                    App.Rep(Server.GetBind("share_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
            }));
        }
        else if (objname == "share_03")
        {
            StartCoroutine(PopupShare(res2 =>
            {
                if (!res2)
                {
                    return;
                }
                App.isPostBoost = true;
                SNSManager.instance.PostToLINE(
                    App.Rep(Server.GetBind("share_line_text_" + (App.LANGUAGE_ROOT == "la_JP" ? "jp" : "en"))),
                    Server.GetBind("share_url"), Application.persistentDataPath + "/popup.png");
            }));
        }
        else if (objname == "bt_review")
        {
            StartCoroutine(LateReview());
        }
        else if (objname == "bt_next")
        {
            long warpFloor = 0;
            Debug.Log("debug_warp_at_floor:" + Server.GetBind("debug_warp_at_floor"));
            // The warp runs only when the server bind parses as a number equal to the current
            // floor. The target floor and currency then come from two other binds.
            if (long.TryParse(Server.GetBind("debug_warp_at_floor"), out warpFloor))
            {
                if (App.floor == warpFloor)
                {
                    Debug.Log("** DebugPoint ** floor:" + App.floor);
                    UserDataManager.instance.UserToApp();
                    long.TryParse(Server.GetBind("debug_warp_goto_floor"), out App.floor);
                    // Stage cycles from 1 to rows-1 of App.stagedata and loopcnt counts completed
                    // cycles. With 11 rows, floor 25 gives stage (24 % 10) + 1 = 5 and loopcnt 24
                    // / 10 = 2.
                    App.stage = (int) ((App.floor - 1) % (App.stagedata.GetLength(0) - 1) + 1);
                    App.loopcnt = (int) ((App.floor - 1) / (App.stagedata.GetLength(0) - 1));
                    BigDecimal.TryParse(Server.GetBind("debug_warp_getE"), ref App.prod);
                    UserDataManager.instance.AppToUser();
                    Debug.Log("** /DebugPoint **");
                }
            }


            if (App.floor == 1 && App.stage == 1)
            {
            }
            else
            {
                // Column 5 of the current stage row picks the game-over rule; floor 1 stage 1 is
                // skipped, so the first floor never goes back.
                string mode = App.stagedata[App.stage - 1][5];
                if (mode == "back_floor")
                {
                    // back_floor drops one floor and one stage and remembers the old floor in
                    // App.stopFloor, e.g. floor 14, stage 4 becomes 13, 3 with stopFloor 14. Stage
                    // 0 wraps to the array length with loopcnt reduced by one.
                    UserDataManager.instance.UserToApp();
                    App.isNegativeFeedBack = true;
                    App.stopFloor = App.floor;
                    App.floor -= 1;
                    App.stage -= 1;
                    if (App.stage <= 0)
                    {
                        App.loopcnt -= 1;
                        App.stage = App.stagedata.Length;
                    }

                    UserDataManager.instance.AppToUser();
                }
                else if (mode == "some_floor")
                {
                }
            }

            App.isGameOverAnim = false;
            App.isRetryStageAnim = false;
            App.LoadFloorData();
            PermitDestroy(App.nowPopupObj);
            User.Save();
        }
        else if (objname == "bt_continue")
        {
            // Continue spends chips through ContinueCheck. On success it refills App.friendHP to
            // App.FriendMAXHP and clears the pending back_floor flag. On failure it shows a dialog
            // with the missing amount, e.g. cost 50 with 20 chips shows 30.
            StartCoroutine(ContinueCheck(res =>
            {
                if (res)
                {
                    App.isGameOverAnim = false;
                    App.isRetryStageAnim = false;
                    App.isNegativeFeedBack = false;
                    User.GetData("friendHP", ref App.friendHP);
                    App.friendHP = App.FriendMAXHP;
                    User.SetData("friendHP", App.friendHP);
                    PermitDestroy(App.nowPopupObj);
                    User.Save();
                }
                else
                {
                    int cost = 0;
                    int.TryParse(App.GetLang("continue_cost"), out cost);
                    DialogManager.instance.SetLabel("YES", "NO", "CLOSE");
                    DialogManager.instance.ShowSubmitDialog(
                        string.Format(App.GetLang("continue_shortage_chip_mes"), cost - User.chip), res2 =>
                        {
                        });
                }
            }));
        }
    }

    /// <summary>
    /// Pulls chips from the server, and if the balance covers the localized "continue_cost",
    /// deducts it, pushes and pulls again and reports true. A cost that does not parse is 0.
    /// </summary>
    private IEnumerator ContinueCheck(Action<bool> callback)
    {
        yield return StartCoroutine(ServerManager.instance.ServerToLocal());
        int cost = 0;
        int.TryParse(App.GetLang("continue_cost"), out cost);
        if (User.chip >= cost)
        {
            User.chip -= cost;
            yield return StartCoroutine(ServerManager.instance.LocalToServer());
            yield return StartCoroutine(ServerManager.instance.ServerToLocal(true));
            callback(true);
        }
        else
        {
            Debug.Log("購入できませんでした.");
            callback(false);
        }
    }

    /// <summary>
    /// Works out the character's evolution, then downloads the character image and writes it to
    /// chara.png. The callback reports false and writes nothing when the download reports an error.
    /// </summary>
    private IEnumerator CharaShare(Action<bool> callback)
    {
        int id = App.selectPopupCharaID;
        int evoNum = 1;
        if (id >= 20)
        {
            evoNum = App.enemyEvo + 1;
        }
        else
        {
            // Regular characters use their owned count: App.charaEvoNumV2 or more gives 3,
            // App.charaEvoNumV1 or more gives 2, otherwise 1.
            if (App.charaNum[id] >= App.charaEvoNumV2)
            {
                evoNum = 3;
            }
            else if (App.charaNum[id] >= App.charaEvoNumV1)
            {
                evoNum = 2;
            }
            else
            {
                evoNum = 1;
            }
        }


        using (WWW www =
            new WWW(String.Format(Server.APP_ROOT + "/screenshot/chara/chara.png", App.charaName[id % 68], evoNum)))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error);
                callback(false);
                yield break;
            }
            else
            {
                File.WriteAllBytes(Application.persistentDataPath + "/chara.png", www.bytes);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Downloads the fixed popup screenshot to popup.png, which the next-stage and game-over share
    /// buttons then post.
    /// </summary>
    private IEnumerator PopupShare(Action<bool> callback)
    {
        using (WWW www =
            new WWW(Server.APP_ROOT + "/screenshot/popup/lose_boss01.png"))
        {
            yield return www;
            if (www.error != null)
            {
                Debug.Log(www.error);
                callback(false);
                yield break;
            }
            else
            {
                File.WriteAllBytes(Application.persistentDataPath + "/popup.png", www.bytes);
                callback(true);
            }
        }
    }

    /// <summary>
    /// Pays from production currency. It reloads App.prod from the User store and compares both
    /// sides as BigInteger. On success it deducts through App.SubProd(-cost) and applies the reward
    /// string at item[getIndex]. Both outcomes stop the "CostCheck" timer before returning.
    /// </summary>
    private bool CostCheck(string[] item, BigDecimal cost, int getIndex)
    {
        TimeManager.instance.CheckStart("CostCheck");
        User.GetData("prod", ref App.prod);
        if ((BigInteger) App.prod >= (BigInteger) cost)
        {
            App.SubProd(-cost);
            GetResultItem(item[getIndex]);
            TimeManager.instance.CheckStop("CostCheck");
            return true;
        }
        else
        {
            Debug.Log("購入できませんでした." + App.prod + "/" + cost);
            TimeManager.instance.CheckStop("CostCheck");
            return false;
        }
    }

    /// <summary>
    /// Chip version of CostCheck, run as a coroutine. It pulls from the server, checks and deducts
    /// chips, applies the reward at item[getIndex], pushes and pulls again, and then calls back. A
    /// shortage skips the server writes.
    /// </summary>
    private IEnumerator CostCheck(string[] item, int cost, int getIndex, Action<bool> callback)
    {
        yield return StartCoroutine(ServerManager.instance.ServerToLocal());
        if (User.chip >= cost)
        {
            User.chip -= cost;
            foreach (var s in item)
            {
                Debug.Log(s);
            }

            GetResultItem(item[getIndex]);

            yield return StartCoroutine(ServerManager.instance.LocalToServer());
            yield return StartCoroutine(ServerManager.instance.ServerToLocal(true));

            callback(true);
        }
        else
        {
            Debug.Log("購入できませんでした." + User.chip + "/" + cost);

            callback(false);
        }
    }

    /// <summary>
    /// Applies a reward string such as "a=5|b+2": segments split on '|', "key=value" stores the
    /// value as text, and "key+n" adds n to the stored int, e.g. b at 3 becomes 5. A segment with
    /// neither form changes nothing.
    /// </summary>
    private void GetResultItem(string result)
    {
        var resultStock = result.Split('|');
        // App values are copied to the User store first so the edits start from current data, and
        // UserToApp at the end brings the results back into App.
        UserDataManager.instance.AppToUser();
        for (int i = 0; i < resultStock.Length; i++)
        {
            var setData = resultStock[i].Split('=');
            if (setData.Length == 2)
            {
                User.SetData(setData[0], setData[1]);
            }

            setData = resultStock[i].Split('+');
            if (setData.Length == 2)
            {
                var addNum = 0;
                var val = 0;
                // A count that fails to parse adds 0; the stored value is read as an int.
                int.TryParse(setData[1], out addNum);
                User.GetData(setData[0], ref val);
                User.SetData(setData[0], string.Empty + (addNum + val));
            }
        }

        UserDataManager.instance.UserToApp();
    }

    /// <summary>
    /// Footer buttons open full-screen windows under HomeScene at (320,-480,-3). Home is gated by
    /// its tutorial step, the rest by the finished tutorial. Each accepted press counts toward the
    /// interstitial.
    /// </summary>
    private void Footer()
    {
        if (root.name != "Footer")
        {
            return;
        }


        if (objname == "bt_home" && TutorialController.instance.HomeButtonTap())
        {
            adCounterOnFooterButton++;
            Resources.UnloadUnusedAssets();
            var charaShopCanvas = Util.CreateWindow("Prefab/Canvas/CharaShopCanvas", "CharaShopCanvas",
                GameObject.Find("HomeScene").transform, true);
            charaShopCanvas.transform.position = new Vector3(320, -480, -3);
        }

        if (objname == "bt_shop" && App.isTutorial[TutorialController.tutorialMAX])
        {
            Resources.UnloadUnusedAssets();
            adCounterOnFooterButton++;
            // The ShopCanvas_ON prefab is used only when the server bind "admode_wall" is "1" and
            // ReviewManager allows it; otherwise ShopCanvas_OFF. Both get the name ShopCanvas, so
            // the same close rule applies.
            if (Server.GetBind("admode_wall") == "1" && ReviewManager.instance.InvisibleWallButton())
            {
                var canvas = Util.CreateWindow("Prefab/Canvas/ShopCanvas_ON", "ShopCanvas",
                    GameObject.Find("HomeScene").transform, true);

                canvas.transform.position = new Vector3(320, -480, -3);
                if (!PlayerPrefs.HasKey("looked_tutorial_shop_popup_complete"))
                {
                    App.naviID = 2;
                }
            }
            else
            {
                var canvas = Util.CreateWindow("Prefab/Canvas/ShopCanvas_OFF", "ShopCanvas",
                    GameObject.Find("HomeScene").transform, true);

                canvas.transform.position = new Vector3(320, -480, -3);
            }
        }

        if (objname == "bt_history" && App.isTutorial[TutorialController.tutorialMAX])
        {
            Resources.UnloadUnusedAssets();
            adCounterOnFooterButton++;
            var historyCanvas = Util.CreateWindow("Prefab/Canvas/HistoryCanvas", "HistoryCanvas",
                GameObject.Find("HomeScene").transform, true);
            historyCanvas.transform.position = new Vector3(320, -480, -3);
            if (!PlayerPrefs.HasKey("looked_tutorial_story_popup_complete"))
            {
                App.naviID = 3;
            }
        }


        if (objname == "bt_share" && App.isTutorial[TutorialController.tutorialMAX])
        {
            Resources.UnloadUnusedAssets();
            adCounterOnFooterButton++;
            // Until the share tutorial popup has been seen, the press only sets App.naviID to 4
            // instead of capturing a screenshot.
            if (!PlayerPrefs.HasKey("looked_tutorial_share_popup_complete"))
            {
                App.naviID = 4;
            }
            else
            {
                CaptureScreenShotManager.instance.CaptureScreenShot();
            }
        }

        int limit;
        // The press limit comes from the server bind "trans_interstitial_cnt", or 5 when it is
        // missing or does not parse. With 5, the fifth counted press shows the interstitial and
        // resets the count to 0.
        if (!int.TryParse(Server.GetBind("trans_interstitial_cnt"), out limit))
        {
            limit = 5;
        }
        if (adCounterOnFooterButton >= limit)
        {
            AdManager.ins.ShowInterstitial("trans_inter");
            adCounterOnFooterButton = 0;
        }
    }
}
