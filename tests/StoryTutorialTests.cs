/*
 * Drives the game with Run commands such as wait, tap and send, and reads App, User and scene
 * state to check the first-start tutorial and its arrow steps, the one-time popup tutorials, the
 * navigation popup, story playback and skipping, the battle animation events, camera letterboxing,
 * the debug overlays and several small behaviours. Small helpers return what the tests compare:
 * the sprite of the open tutorial popup, the arrow number, sprite names, animator states, the
 * story text and saved flags. Home waits out the loading before the first step. Tutored builds on
 * Home, marks every first-start tutorial flag as done and closes the first popup, so later tests
 * start from a plain home scene.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SylaRiaFramework;
using Xunit;

// Issue 7: the tutorials, the story, the battle animation and the small scripts.
public class StoryTutorialTests : TestGame
{
    // the sprite of the open tutorial popup, "-" when none
    static string Popup()
    {
        var p = App.nowPopupObj;
        // Only a popup named TutorialPopup gives a sprite name; any other open popup, such as
        // SharePopup or GameOverPopup, also gives "-", so CloseAll can end on "-" even when
        // another popup follows.
        return p != null && p.name == "TutorialPopup" ? p.FindDeep("bg_popup").GetComponent<SpriteRenderer>().sprite.name : "-";
    }

    /// <summary>
    /// The tutorial controller's current arrow step; the first-start test expects it to run 1, 2,
    /// 3, 4, then 6, and later 5.
    /// </summary>
    static int Arrow => TutorialController.instance.arrowNum;

    static void Close()
    {
        // The half-second wait gives the next popup or arrow time to appear before the caller
        // asserts on it.
        Run("send TutorialPopup OnClose", "wait 0.5");
    }

    static string Sprite(string path)
    {
        // If nothing is found at the path, the GetComponent call throws, so a missing object fails
        // the test at this point.
        return GameObject.Find(path).GetComponent<SpriteRenderer>().sprite.name;
    }

    static bool State(Animator a, string name)
    {
        // Only layer 0 is checked, with the full name built from the short one, so "mychara_walk"
        // matches "Base.battle_mychara_walk".
        return a.GetCurrentAnimatorStateInfo(0).IsName("Base.battle_" + name);
    }

    static string StoryText()
    {
        return GameObject.Find("StoryModeScene/Text").GetComponent<Text>().text;
    }

    static bool Saved(string key)
    {
        // Starts from false, so the result stays false unless GetData writes a value into v
        // through the ref.
        var v = false;
        User.GetData(key, ref v);
        return v;
    }

    // until the home scene shows its first popup (the downloads take real time)
    static void Home()
    {
        // At most 200 waits of 0.1 s, about 20 s of game time; it stops once loading is over and a
        // popup is open. It does not assert, so a timeout shows up later as a failed check.
        for (int i = 0; i < 200 && (App.isLoadingAnim || App.nowPopupObj == null); i++) Run("wait 0.1");
    }

    // the first-start tutorial as done, in App and in the save; its first popup closed
    static void Tutored()
    {
        Home();
        // Flags 0 to 14, fifteen in all, are set both in App and in the save, the same range the
        // first-start test expects saved at its end.
        for (int i = 0; i <= 14; i++)
        {
            App.isTutorial[i] = true;
            User.SetData("isTutorial_" + i, "True");
        }
        // The first tutorial popup is already open after Home, and this one Close closes it.
        Close();
    }

    // closes the tutorial popups keyword01..n, checking each; then none is open
    static void CloseAll(string keyword, int n)
    {
        for (int i = 1; i <= n; i++)
        {
            // D2 pads the index to two digits, so keyword "shop_popup" with i = 3 expects a sprite
            // name ending in "shop_popup03".
            Assert.EndsWith(keyword + i.ToString("D2"), Popup());
            Run("send TutorialPopup OnClose", "wait 0.2");
        }
        // After n closes no tutorial popup may remain, so the sequence must have exactly n pages.
        Assert.Equal("-", Popup());
    }

    [Fact]
    public void FirstStartTutorialRunsToTheEnd()
    {
        Home();
        Assert.EndsWith("tutorial_popup01", Popup());
        // the footer stays locked during the tutorial
        Run("tap Footer/bt_shop", "tap Footer/bt_history", "wait 0.2");
        Assert.Null(App.nowWindowObj);
        Close();
        Assert.EndsWith("tutorial_popup02", Popup());
        Close();
        Assert.Equal(1, Arrow);
        Assert.NotNull(GameObject.Find("tutorial_arrow1(Clone)"));
        // Ten taps on the battle field lead to the third popup and remove the first arrow.
        for (int i = 0; i < 10; i++) Run("tap HomeScene/TouchProd");
        Run("wait 0.2");
        Assert.EndsWith("tutorial_popup03", Popup());
        Assert.Null(GameObject.Find("tutorial_arrow1(Clone)"));
        Close();
        Assert.Equal(2, Arrow);
        // Each of these steps moves the arrow on by one, and the buy closes CharaPopup and adds
        // one of character 1.
        Run("tap Footer/bt_home", "wait 0.2");
        Assert.Equal(3, Arrow);
        Run("send Icons/AutoProd1 OnClick", "wait 0.2");
        Assert.Equal(4, Arrow);
        Run("tap CharaPopup/Buttons/bt_buy", "wait 0.2");
        Assert.EndsWith("tutorial_popup04", Popup());
        Assert.Null(GameObject.Find("CharaPopup"));
        Assert.Equal(1, App.charaNum[1]);
        Close();
        // The arrow numbers are not in play order: popup 4 leads to arrow 6, and after popups 5
        // and 8 it drops back to 5.
        Assert.Equal(6, Arrow);
        Run("send Icons/AutoProd0 OnClick", "wait 0.2", "tap CharaPopup/Buttons/bt_buy", "wait 0.2");
        Assert.EndsWith("tutorial_popup05", Popup());
        Assert.True(App.nowWindowObj == null);
        Close();
        // Closing popup 05 opens 08 straight away.
        Assert.EndsWith("tutorial_popup08", Popup());
        Close();
        Assert.Equal(5, Arrow);
        // the special attack leaves the enemy one HP
        Run("tap HomeScene/EffectGage", "wait 0.1");
        Assert.EndsWith("tutorial_popup09", Popup());
        Assert.Equal("1", App.enemyHP.DecimalToString());
        Close();
        foreach (var n in new[] { 10, 11, 12 })
        {
            Assert.EndsWith("tutorial_popup" + n, Popup());
            Close();
        }
        // Using the gauge set the cooldown to its maximum, and less than one second of it has run
        // by now.
        Assert.True(App.spAttackTimer > App.spAttackMax - 1);
        Run("wait 1.5");
        // The flags are read from the save, not from App, after a further 1.5 s wait.
        for (int i = 0; i <= 14; i++) Assert.True(Saved("isTutorial_" + i), "flag " + i);
        Assert.Equal("-", Popup());
    }

    [Fact]
    public void OneTimePopupTutorialsShowOnce()
    {
        Tutored();
        Run("tap Footer/bt_share", "wait 0.2");
        Assert.EndsWith("share_popup01", Popup());
        // its close takes the screenshot once, which opens the share popup
        Close();
        Assert.Equal("SharePopup", App.nowPopupObj.name);
        // The share key reads 2 after its close, while the other keys read 1 at the end; share is
        // left out of that final check.
        Assert.Equal(2, PlayerPrefs.GetInt("looked_tutorial_share_popup_complete"));
        Run("tap SharePopup/Buttons/bt_close", "wait 0.2");

        Run("tap Footer/bt_history", "wait 0.2");
        // The history tutorial has one page on the first open and none on the second.
        CloseAll("story_popup", 1);
        Run("tap HistoryCanvas/bt_close", "tap Footer/bt_history", "wait 0.2");
        Assert.Equal("-", Popup());

        // isWallButton is set to true before the shop opens, and the shop tutorial then has five
        // pages.
        ReviewManager.instance.isWallButton = true;
        Run("tap HistoryCanvas/bt_close", "tap Footer/bt_shop", "wait 0.2");
        CloseAll("shop_popup", 5);
        Run("tap ShopCanvas/bt_close", "tap Footer/bt_shop", "wait 0.2");
        Assert.Equal("-", Popup());
        Run("tap ShopCanvas/bt_close");

        // Setting the floor directly drives the floor tutorials: floor 10 gives the two boss
        // pages, floor 9 the four backfloor pages, and floor 8 none.
        App.floor = 10;
        Run("wait 0.1");
        CloseAll("boss_popup", 2);
        App.floor = 9;
        Run("wait 0.1");
        CloseAll("backfloor_popup", 4);
        App.floor = 8;
        Run("wait 0.2");
        Assert.Equal("-", Popup());

        // Raising the game-over flag by hand shows the five gameover pages first; the
        // GameOverPopup itself is open after a further 2.5 s.
        App.isGameOverAnim = true;
        Run("wait 0.1");
        CloseAll("gameover_popup", 5);
        Run("wait 2.5");
        Assert.Equal("GameOverPopup", App.nowPopupObj.name);
        foreach (var k in new[] { "backfloor", "boss", "shop", "story", "gameover" })
            Assert.Equal(1, PlayerPrefs.GetInt("looked_tutorial_" + k + "_popup_complete"));
    }

    [Fact]
    public void NaviPopupOpensTheChosenExplanation()
    {
        Tutored();
        Run("send HomeScene/ButtonNavi OnClick", "wait 0.1");
        var navi = GameObject.Find("TutorialPopup");
        Assert.NotNull(navi.GetComponent<NaviPopup>());
        // Sprite names are matched on their last path segment only.
        Assert.EndsWith("/bt_tutorial1", navi.FindDeep("Button_1").GetComponent<Image>().sprite.name);
        Assert.EndsWith("/bt_tutorial2", navi.FindDeep("Button_2").GetComponent<Image>().sprite.name);
        Assert.EndsWith("/re_explain_popup01", Sprite("TutorialPopup/bg_popup"));
        // OnClickExplain01 followed by OnClose opens the four backfloor pages; naviID is 0 once
        // they are closed.
        Run("send TutorialPopup OnClickExplain01", "send TutorialPopup OnClose", "wait 0.2");
        CloseAll("backfloor_popup", 4);
        Assert.Equal(0, App.naviID);

        // without the offer wall the second choice is hidden
        Server.LoadBind("admode_wall,0");
        // The setting is loaded before the second open, so the popup is built with it.
        Run("send HomeScene/ButtonNavi OnClick", "wait 0.1");
        Assert.Null(GameObject.Find("TutorialPopup/Button_2"));
        // With its button hidden, the second explanation still opens when the message is sent, and
        // it gives the five shop pages.
        Run("send TutorialPopup OnClickExplain02", "send TutorialPopup OnClose", "wait 0.2");
        CloseAll("shop_popup", 5);
        Assert.Null(GameObject.Find("TutorialPopup"));
    }

    [Fact]
    public void StoryPlaysEveryCommandFromTheHistory()
    {
        Tutored();
        // The history window first shows its one-page tutorial, which is closed before Story1 is
        // chosen.
        Run("tap Footer/bt_history", "wait 0.2", "send TutorialPopup OnClose", "wait 0.2", "send Stories/Story1 OnClick", "wait 0.2");
        Assert.Equal("StoryModeScene", App.sceneName);
        Assert.Equal("Image/story/bg_tower", Sprite("StoryModeScene/bg_stage"));
        var raion = GameObject.Find("StoryModeScene/raion");
        Assert.Equal("StoryImage", raion.tag);
        // raion carries the StoryImage tag, which is what the [imageclear] check at the end
        // counts.
        Assert.Equal(new Vector3(1160, -380, -6), raion.transform.position);

        // the first line typed out, %newline% made a line break, then [l] waits for the message box
        Run("wait 10");
        Assert.Equal("Raion looks up at the tower.\nIts top is lost in the clouds.", StoryText());
        Assert.True(App.isInputWait);
        Run("wait 1");
        // isInputWait is still true one second later, so the story goes on only after a tap, not
        // after a timer.
        Assert.True(App.isInputWait);
        Run("tap StoryModeScene/bg_story_mes", "wait 0.5");
        // [cm] cleared the box, the next [image] added a second picture
        Assert.StartsWith("Usa", StoryText());
        Assert.Equal("Image/story/usagi", Sprite("StoryModeScene/usagi"));
        // a click while typing prints the rest at once
        Run("tap StoryModeScene/bg_story_mes", "wait 0.1");
        Assert.Equal("Usagi: \"The monsters came from up there.\"", StoryText());
        // One more tap after the full second line empties the box.
        Run("wait 0.5", "tap StoryModeScene/bg_story_mes", "wait 0.3");
        Assert.Equal("", StoryText());
        // [wait]|0.5, then [image] by name moves and scales the picture, keeping its sprite
        Run("wait 0.5");
        Assert.Equal(new Vector3(2, 2, 1), raion.transform.localScale);
        Assert.Equal("Image/story/raion", Sprite("StoryModeScene/raion"));
        // The remaining commands play within these five seconds, before the last tap.
        Run("wait 5", "tap StoryModeScene/bg_story_mes", "wait 0.3");
        // [imageclear], [exit]
        Assert.Empty(GameObject.FindGameObjectsWithTag("StoryImage"));
        Assert.Equal("HomeScene", App.sceneName);
        Assert.False(App.isStoryModeAnim);
        // cntLookedStory is indexed by story number, so index 1 counts this first viewing.
        Assert.Equal(1, App.cntLookedStory[1]);
    }

    [Fact]
    public void SkipEndsTheStoryAndStorySixGoesOnToSeven()
    {
        Tutored();
        Run("tap Footer/bt_history", "wait 0.2", "send TutorialPopup OnClose", "wait 0.2", "send Stories/Story6 OnClick", "wait 0.2");
        Assert.Equal("Image/story/bg_top", Sprite("StoryModeScene/bg_stage"));
        Assert.NotNull(GameObject.Find("StoryModeScene/boss"));
        // Skipping story 6 moves straight into story 7 in the same scene, with its own background
        // and without the boss image.
        Run("tap StoryModeScene/bt_skip", "wait 0.2");
        Assert.Equal(7, App.selectStoryID);
        Assert.Equal("StoryModeScene", App.sceneName);
        Assert.Equal("Image/story/bg_sky", Sprite("StoryModeScene/bg_stage"));
        Assert.Null(GameObject.Find("StoryModeScene/boss"));
        // The second skip ends story 7 and returns home, and both stories count as seen once.
        Run("tap StoryModeScene/bt_skip", "wait 0.2");
        Assert.Equal("HomeScene", App.sceneName);
        Assert.Equal(1, App.cntLookedStory[6]);
        Assert.Equal(1, App.cntLookedStory[7]);

        // a story without a text ends at once
        Run("send InputManager OnHistory 9", "wait 0.3");
        Assert.Equal("HomeScene", App.sceneName);
        Assert.False(App.isStoryModeAnim);
    }

    [Fact]
    public void StoryFollowsTheFirstClearOfItsStage()
    {
        Tutored();
        for (int pass = 0; pass < 2; pass++)
        {
            // The save and App get the same values so they agree; the second pass uses floor 3 +
            // 11 = 14 with the same stage 3.
            User.SetData("stage", 3);
            // the same stage a loop later
            User.SetData("floor", 3 + 11 * pass);
            App.stage = 3;
            App.floor = 3 + 11 * pass;
            // Setting isClearAnim starts the clear sequence, and after 4.5 s the next-stage popup
            // is open.
            App.isClearAnim = true;
            Run("wait 4.5");
            Assert.Equal("NextStagePopup", App.nowPopupObj.name);
            Run("tap NextStagePopup/Buttons/bt_next", "wait 0.2");
            // Only the first clear of stage 3 leads into a story, while both passes move the stage
            // to 4; the skip tap is also sent in the second pass, when the home scene is shown.
            Assert.Equal(pass == 0 ? "StoryModeScene" : "HomeScene", App.sceneName);
            Assert.Equal(4, App.stage);
            Run("tap StoryModeScene/bt_skip", "wait 0.2");
        }
        // After both passes the count for story 1 is still 1, so the story reached from stage 3
        // played only once.
        Assert.Equal(1, App.cntLookedStory[1]);
    }

    [Fact]
    public void CharaAnimFightsInBattle()
    {
        Tutored();
        // Three seconds let the hero's entry clip run before the states are read.
        Run("wait 3");
        var hero = GameObject.Find("Chara_0/Anim").GetComponent<Animator>();
        var boss = GameObject.Find("BOSS/Anim").GetComponent<Animator>();
        // the entry clip ends in walk
        Assert.True(State(hero, "mychara_walk"));
        Run("tap HomeScene/TouchProd");
        // A single tap switches the hero to its first attack at once, with no wait.
        Assert.True(State(hero, "mychara_attack_1"));
        // its attack comes within a random 0-3 s of walking
        for (int i = 0; i < 40 && !State(boss, "boss_attack_1"); i++) Run("wait 0.1");
        Assert.True(State(boss, "boss_attack_1"));

        // the attack sprites and the tissue effect, tagged for FightBoss; AnimEnd removes it
        hero.Play("Base.battle_mychara_walk");
        Run("send Chara_0/Anim ChangeSpriteAttack", "wait 0.05");
        Assert.Contains("_03_", Sprite("Chara_0/Anim/Image"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Tishibuki"));
        Run("send Chara_0/Anim ChangeSpriteWalk", "send EffectTishibuki AnimEnd", "wait 0.05");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Tishibuki"));

        // the enemy's actions: the lower beam misses the hero, the breath destroys it
        Run("send BOSS/Anim ActionEnemy_3", "wait 0.05");
        // Index 0 is the hero: 0 while it stands, 1 once it is destroyed.
        Assert.Equal(0, App.battleDestroyMap[0]);
        Assert.Single(Object.FindObjectsOfType<EffectBeam1Way>());
        Run("send BOSS/Anim ActionEnemy_4", "wait 0.05");
        Assert.Equal(1, App.battleDestroyMap[0]);
        Assert.True(State(hero, "mychara_destroy"));
        Run("send BOSS/Anim ActionEnemy_2", "send BOSS/Anim ActionEnemy_1", "wait 0.05");
        Assert.Single(Object.FindObjectsOfType<EffectImpact>());
        // There are as many cutter effects as battleDestroyMap[0], one here, since the hero was
        // destroyed.
        Assert.Equal(App.battleDestroyMap[0], Object.FindObjectsOfType<EffectCutter>().Length);
        Run("send EffectBeam1Way AnimEnd", "send EffectBeam2Way AnimEnd", "send EffectImpact AnimEnd", "wait 0.05");
        Assert.Empty(Object.FindObjectsOfType<EffectBeam1Way>());
        Assert.Empty(Object.FindObjectsOfType<EffectBeam2Way>());
        Assert.Empty(Object.FindObjectsOfType<EffectImpact>());

        // the destroy clip's event brings the hero back in
        App.battleDestroyMap[0] = 1;
        Run("send Chara_0/Anim AtDestroy", "wait 0.1");
        Assert.True(State(hero, "mychara_entry"));
    }

    // a new camera's view rect on a screen of w x h
    static Rect Letterbox(int w, int h)
    {
        Screen.SetResolution(w, h, false);
        ScreenShotCamera.instance = null;
        // The singleton reference is cleared before a new camera gets the component, and the rect
        // is read with no wait after AddComponent.
        var go = new GameObject("cam");
        var cam = go.AddComponent<Camera>();
        go.AddComponent<ScreenShotCamera>();
        return cam.rect;
    }

    [Fact]
    public void ScreenShotCameraLetterboxesNarrowAndWideScreens()
    {
        // Before any resize, the main camera covers the full screen.
        Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
        // For 1080x1920 the margins and height add up to 0.078125 + 0.84375 + 0.078125 = 1; the
        // height is 0.84375 × 1920 = 1620 rows, and 1080 / 1620 = 2/3. For 1536x2048 the width is
        // 8/9 × 1536 ≈ 1365.3 columns, and 1365.3 / 2048 = 2/3 again, with 1/18 at each side.
        var narrow = Letterbox(1080, 1920);
        Assert.Equal(0.078125f, narrow.y, 4);
        Assert.Equal(0.84375f, narrow.height, 4);
        Assert.Equal(1f, narrow.width);
        var wide = Letterbox(1536, 2048);
        Assert.Equal(1f / 18f, wide.x, 4);
        Assert.Equal(8f / 9f, wide.width, 4);
        Assert.Equal(1f, wide.height);
    }

    [Fact]
    public void DebugOverlaysShowOnlyWhenDebugIsOn()
    {
        Home();
        // With debug off, the scene has no object at GameRoot/Debug.
        Assert.Null(GameObject.Find("GameRoot/Debug"));
        // is_debug is set before the components are built, so they start with debug on.
        App.UpdateLang("is_debug", "1");
        var debug = new GameObject("Debug2");
        debug.AddComponent<DebugTool>();
        var console = new GameObject("Console");
        console.transform.SetParent(debug.transform);
        console.AddComponent<Text>();
        console.AddComponent<Console>();
        new GameObject("DebugTime").AddComponent<DebugTime>().transform.SetParent(debug.transform);
        // The console text and the first DebugTime row are read after a little more than two
        // seconds.
        Run("wait 2.1");
        Assert.NotNull(GameObject.Find("Debug2"));
        Assert.Contains("FPS ave", console.GetComponent<Text>().text);
        var row = GameObject.Find("DebugTime/DebugTimeRow0");
        Assert.NotEqual("", row.FindDeep("TextKey").GetComponent<Text>().text);
    }

    [Fact]
    public void SmallScriptsDoTheirPart()
    {
        Tutored();
        // The speed button switches between a time scale of 5 and 1, and reads SpeedReset while
        // the scale is 5.
        Run("send HomeScene/ButtonSpeedUp OnClick");
        Assert.Equal(5f, Time.timeScale);
        Assert.Equal("SpeedReset", GameObject.Find("ButtonSpeedUp/Text").GetComponent<Text>().text);
        Run("send HomeScene/ButtonSpeedUp OnClick");
        Assert.Equal(1f, Time.timeScale);
        // Setting the slider value is enough; after a short wait the BGM volume matches it.
        GameObject.Find("BGMSlider").GetComponent<Slider>().value = 0.25f;
        Run("wait 0.05");
        Assert.Equal(0.25f, SoundManager.instance.volume.BGM);

        // the cover and the sub camera follow the main camera
        CameraUtility.instance.SceneTrans("ShopScene");
        Run("wait 0.05");
        var cam = Camera.main.transform.position;
        Assert.Equal(cam + new Vector3(0, 0, 0.5f), GameObject.Find("InputManager").transform.position);
        Assert.Equal(cam, GameObject.Find("SubCamera").transform.position);
        CameraUtility.instance.SceneTrans("HomeScene");

        // With isOpenWall set, the changer whose value is "1" stays active and the "0" one is
        // hidden.
        AD_NoahManager.instance.isOpenWall = true;
        var changers = new[] { "1", "0" }.Select(v => new GameObject(v).AddComponent<ActiveChanger>()).ToArray();
        foreach (var c in changers)
        {
            c.key = "admode_wall";
            c.value = c.name;
        }
        // After 0.1 s the FreeButtonSingle object is destroyed and the FreeButtonDouble one
        // remains; Unity's == null is what detects a destroyed object.
        var single = new GameObject("single").AddComponent<FreeButtonSingle>().gameObject;
        var pair = new GameObject("pair").AddComponent<FreeButtonDouble>().gameObject;
        var follow = new GameObject("follower").AddComponent<FollowObject>();
        follow.followObjpath = "HomeScene/BOSS";
        follow.followParentpath = "HomeScene";
        // The follower should end up under HomeScene at (490, -360, 0), with relativePos (10, 20,
        // 0) as its offset from the boss.
        follow.relativePos = new Vector3(10, 20, 0);
        var ad = new GameObject("ad");
        // The 2D collider lets a tap hit the ad object at its position; the tap output shows the
        // interstitial being hidden.
        ad.AddComponent<BoxCollider2D>();
        ad.AddComponent<AMoAdIndicatorController>();
        ad.transform.position = new Vector3(320, -200, -20);
        Run("wait 0.1");
        Assert.True(changers[0].gameObject.activeSelf);
        Assert.False(changers[1].gameObject.activeSelf);
        Assert.True(single == null);
        Assert.True(pair != null);
        Assert.Equal("HomeScene", follow.transform.parent.name);
        Assert.Equal(new Vector3(490, -360, 0), follow.transform.position);
        Assert.Contains("AMoAd HideWebviewInterstitial", Run("tap ad"));
        Assert.False(new GameObject("filter").AddComponent<IgnoreTouch>().IsRaycastLocationValid(Vector2.zero, null));

        // the character window sits above the footer; a buy without gold plays NotBuy
        Run("tap Footer/bt_home", "wait 0.1");
        Assert.Equal(GameObject.Find("Footer").transform.position.y + 200, App.nowWindowObj.transform.position.y);
        Run("send Icons/AutoProd1 OnClick", "wait 0.1");
        // Gold is zeroed in the save after the popup opens, so the buy fails and the popup's
        // animator plays NotBuy.
        User.SetData("prod", 0);
        Run("tap CharaPopup/Buttons/bt_buy");
        Assert.True(App.nowPopupObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("NotBuy"));
        // Creating a GameOverPopup through Util.CreatePopup is enough to set the share path read
        // below.
        Util.CreatePopup("Prefab/Popup/GameOverPopup", "GameOverPopup");
        Run("wait 0.1");
        Assert.StartsWith("clear_raion", App.sharePath);
    }
}
