/*
 * Opens popups, footer windows, the share flow, review and offer popups, damage numbers and sounds
 * through Run. The checks read show's listing, the log lines Run returns (Post, OpenURL, SE,
 * Tapjoy, Noah, Interstitial) and files under dataDir. xUnit builds a new instance for each test,
 * so the constructor runs before every test: it lets five seconds pass, marks the tutorials done
 * and closes the tutorial popup. Count counts log lines, and Open reaches a popup either through
 * the shop windows or by creating its prefab, then waits half a second.
 */
using System.IO;
using System.Text.RegularExpressions;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

// Popups, windows and sharing, on a game whose tutorials are done.
public class PopupTests : TestGame
{
    public PopupTests()
    {
        Run("wait 5");
        for (int i = 0; i < App.isTutorial.Length; i++) App.isTutorial[i] = true;
        foreach (var k in new[] { "shop", "story", "share" })
            PlayerPrefs.SetInt("looked_tutorial_" + k + "_popup_complete", 2);
        Run("send TutorialPopup OnClose", "wait 1");
    }

    static int Count(string text, string part)
    {
        // The part is escaped, so text such as "se/ok.wav" is matched literally. Matches that
        // overlap are not counted.
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    static void Open(string popup)
    {
        // Four popups are reached through the footer and a shop icon. Any other name is built
        // straight from its prefab under Prefab/Popup.
        switch (popup)
        {
            case "CharaPopup":
                Run("tap HomeScene/Footer/bt_home", "send CharaShopCanvas/Icons/AutoProd0 OnClick");
                break;
            case "BossPopup":
                Run("tap HomeScene/Footer/bt_home", "send CharaShopCanvas/Icons/BOSS1 OnClick");
                break;
            case "ItemPopup":
                Run("tap HomeScene/Footer/bt_shop", "send ShopCanvas/Items/Item0 OnClick");
                break;
            case "ShareBoostPopup":
                Run("tap HomeScene/Footer/bt_shop", "send ShopCanvas/ShareBoost OnClick");
                break;
            default:
                // as GameRoot opens them after a clear or a defeat
                Util.CreatePopup("Prefab/Popup/" + popup, popup);
                break;
        }
        Run("wait 0.5");
    }

    [Fact]
    public void FooterOpensAndClosesTheWindowsAndEveryFifthPressShowsAnInterstitial()
    {
        // Footer press 1 (home), then closing the window leaves none open.
        Assert.Contains("window CharaShopCanvas", Run("tap HomeScene/Footer/bt_home", "wait 0.1", "show"));
        Assert.Contains("window -", Run("tap CharaShopCanvas/bt_close", "show"));

        // the shop without the wall; a window replaces the open one; the shop with the wall
        Run("tap HomeScene/Footer/bt_shop");
        Assert.NotNull(GameObject.Find("ShopCanvas/Items/Item3"));
        Assert.Null(GameObject.Find("ShopCanvas/Free"));
        Run("tap HomeScene/Footer/bt_home");
        Assert.Null(GameObject.Find("ShopCanvas"));
        ReviewManager.instance.isWallButton = true;
        var s = Run("tap HomeScene/Footer/bt_shop");
        Assert.NotNull(GameObject.Find("ShopCanvas/Free"));
        Assert.Equal(0, Count(s, "Interstitial"));

        // the fifth press: the history, whose story plays and returns home
        s = Run("tap ShopCanvas/bt_close", "tap HomeScene/Footer/bt_history", "send HistoryCanvas/Stories/Story1 OnClick", "wait 0.5", "show");
        Assert.Equal(1, Count(s, "Interstitial trans_inter"));
        Assert.Contains("scene StoryModeScene", s);
        Assert.Contains("window HistoryCanvas", s);
        s = Run("tap StoryModeScene/bt_skip", "tap HistoryCanvas/bt_close", "show");
        Assert.Contains("scene HomeScene", s);
        Assert.Contains("window -", s);

        // the share, and the count starts again
        s = Run("tap HomeScene/Footer/bt_share", "show");
        Assert.Contains("popup SharePopup", s);
        Assert.Equal(0, Count(s, "Interstitial"));
    }

    [Fact]
    public void CharacterPopupShowsTheCharacterTurnsItsAnimationAndCloses()
    {
        // The popup's Mes reads the rabbit's name, cost and owned count.
        Run("tap HomeScene/Footer/bt_home", "send CharaShopCanvas/Icons/AutoProd1 OnClick", "wait 0.5");
        var s = Run("show");
        Assert.Contains("popup CharaPopup", s);
        Assert.Contains("CharaPopup/Mes \"Rabbit\\nCost 50 gold\\nOwned 0\\n\"", s);
        Assert.Contains("CharaPopup/AnimRoot/bg_chara [Image/chara/usagi01icon]", s);
        Assert.True(GameObject.Find("CharaPopup/Buttons/bt_buy").GetComponent<BoxCollider2D>().enabled);

        // right: walk, attack, destroyed, walk; left goes the other way
        var modes = "";
        // The modes go round walk → atk → dead → walk with R and back the other way with L. From
        // walk: R atk, R dead, R walk, L dead, L atk.
        foreach (var arrow in new[] { "R", "R", "R", "L", "L" })
        {
            Run("tap CharaPopup/Buttons/bt_popup_allow" + arrow);
            modes += App.selectPopupCharaMode + " ";
        }
        Assert.Equal("atk dead walk dead atk ", modes);

        // a locked character: no buy button, its unlock message
        s = Run("tap CharaPopup/Buttons/bt_close", "show");
        Assert.Contains("popup -", s);
        Assert.Contains("window CharaShopCanvas", s);
        // The fawn is still locked, so its buy button's collider is off.
        s = Run("send CharaShopCanvas/Icons/AutoProd2 OnClick", "wait 0.5", "show");
        Assert.Contains("CharaPopup/Mes \"Fawn\\nBuy Rabbit to unlock\\n\"", s);
        Assert.False(GameObject.Find("CharaPopup/Buttons/bt_buy").GetComponent<BoxCollider2D>().enabled);

        // the boss popup shows enemy 20 + n
        s = Run("tap CharaPopup/Buttons/bt_close", "send CharaShopCanvas/Icons/BOSS1 OnClick", "wait 0.5", "show");
        Assert.Contains("popup BossPopup", s);
        Assert.Equal(21, App.selectPopupCharaID);
        // %newline% in the language text is shown as the escaped \n that show prints.
        Assert.Contains("BossPopup/Mes \"" + App.GetLang("boss_popup_mes_21").Replace("%newline%", "\\n"), s);
        Run("tap BossPopup/Buttons/bt_popup_allowL");
        Assert.Equal("dead", App.selectPopupCharaMode);
        Assert.Contains("popup -", Run("tap BossPopup/Buttons/bt_close", "show"));
    }

    [Fact]
    public void ShopOpensTheItemPopupAndTheBoostPopup()
    {
        Open("ItemPopup");
        Assert.Equal(0, App.selectPopupItemID);
        Assert.NotNull(GameObject.Find("ItemPopup/Buttons/bt_buy"));
        Assert.Contains("popup -", Run("tap ItemPopup/Buttons/bt_close", "show"));

        // the recovery capsule opens the boost popup, under the name ItemPopup
        var s = Run("send ShopCanvas/Items/Item3 OnClick", "wait 0.5", "show");
        Assert.Contains("popup ItemPopup", s);
        for (int i = 1; i <= 4; i++) Assert.NotNull(GameObject.Find("ItemPopup/Buttons/bt_buy_" + i + "/bg_frame"));
        Assert.Contains("popup -", Run("tap ItemPopup/Buttons/bt_close", "show"));
    }

    [Theory]
    [InlineData("CharaPopup", "chara.png")]
    [InlineData("BossPopup", "chara.png")]
    [InlineData("ItemPopup", "item_popup/item_thum_1.png")]
    [InlineData("ShareBoostPopup", "share_icon.png")]
    [InlineData("NextStagePopup", "popup.png")]
    [InlineData("GameOverPopup", "popup.png")]
    public void EachShareButtonPostsOnceWithItsImage(string popup, string image)
    {
        var file = Path.Combine(dataDir, image);
        // the character and popup images are downloaded on the tap, the others came in the archives
        Assert.Equal(image.Contains("/") || image == "share_icon.png", File.Exists(file));
        Open(popup);
        var s = Run("tap " + popup + "/Buttons/share_01", "tap " + popup + "/Buttons/share_02",
            "tap " + popup + "/Buttons/share_03", "wait 0.5");
        // The file size is read after the taps, so a downloaded image is measured too.
        var size = " image " + new FileInfo(file).Length + " bytes";
        var text = "\"I reached floor 1 in the tower!";
        Assert.Equal(1, Count(s, "Post Facebook " + text + "\" https://example.com/game" + size));
        Assert.Equal(1, Count(s, "Post Twitter " + text + "\" https://example.com/game" + size));
        // LINE's text adds "Come and play." to the same message.
        Assert.Equal(1, Count(s, "Post LINE " + text + " Come and play.\" https://example.com/game" + size));
    }

    [Fact]
    public void ShareButtonCapturesTheScreenAndItsPopupPostsItOnce()
    {
        var png = Path.Combine(dataDir, "Img/src.png");
        var s = Run("tap HomeScene/Footer/bt_share", "show");
        Assert.Contains("popup SharePopup", s);
        var bytes = File.ReadAllBytes(png);
        // The captured screen starts with the PNG signature bytes.
        Assert.Equal(new byte[] { 0x89, (byte) 'P', (byte) 'N', (byte) 'G' }, bytes[..4]);
        // placed on the camera's top-left corner, in front
        Assert.Equal(new Vector3(0, 0, -10.1f), App.nowPopupObj.transform.position);

        // one post a tap (HomeScene once ran the SharePopup handler twice)
        s = Run("tap SharePopup/Buttons/share_02");
        Assert.Equal(1, Count(s, "Post Twitter"));
        Assert.Contains(" image " + bytes.Length + " bytes", s);
        Assert.Contains("popup -", Run("tap SharePopup/Buttons/bt_close", "show"));

        // a missing image fails the post
        File.Delete(png);
        Util.CreatePopup("Prefab/Popup/SharePopup", "SharePopup");
        Assert.Contains("Post Facebook failed: no image " + png, Run("wait 0.1", "tap SharePopup/Buttons/share_01"));
    }

    [Fact]
    public void ReviewPaysOnceAndTheFreePopupOffersItsWalls()
    {
        // Zeroes the chips both on the server and in User, so the review's 10 chips are the only
        // ones.
        ServerStub.GameServer.chip = 0;
        User.chip = 0;
        Run("tap HomeScene/Footer/bt_shop", "send ShopCanvas/Review OnClick", "wait 0.5");
        var s = Run("tap ReviewPopup/Buttons/bt_review", "wait 1.5");
        Assert.Contains("SE se/ok.wav", s);
        Assert.Contains("OpenURL https://example.com/review", s);
        Assert.Equal(10, User.chip);
        // A second review still opens the link but pays nothing: the server stays at 10.
        Assert.Contains("OpenURL", Run("tap ReviewPopup/Buttons/bt_review", "wait 1.5"));
        Assert.Equal(10, ServerStub.GameServer.chip);
        Assert.Contains("popup -", Run("tap ReviewPopup/Buttons/bt_close", "show"));

        // no offer wall: one button (Tapjoy); closing asks for the points
        Run("tap ShopCanvas/bt_close");
        // With the wall button but no Noah wall, FreePopup shows only its Single group.
        ReviewManager.instance.isWallButton = true;
        Run("tap HomeScene/Footer/bt_shop", "send ShopCanvas/Free OnClick", "wait 0.5");
        Assert.Null(GameObject.Find("FreePopup/Double"));
        Assert.Contains("Tapjoy GetShowOffers", Run("tap FreePopup/Single/free_2"));
        s = Run("tap FreePopup/Buttons/bt_close", "show");
        Assert.Contains("Tapjoy GetTapPoints", s);
        Assert.Contains("popup -", s);

        // with the wall: both
        AD_NoahManager.instance.isOpenWall = true;
        Run("send ShopCanvas/Free OnClick", "wait 0.5");
        Assert.Null(GameObject.Find("FreePopup/Single"));
        Assert.Contains("Noah OpenWall", Run("tap FreePopup/Double/free_1"));
        Assert.Contains("Tapjoy GetShowOffers", Run("tap FreePopup/Double/free_3"));
    }

    [Fact]
    public void DamageNumberRisesFadesAndGoes()
    {
        // A tap of 1 shows a damage number of -1.
        Run("tap HomeScene/TouchProd");
        var num = GameObject.FindGameObjectWithTag("DamageDispNum");
        var text = num.GetComponent<UnityEngine.UI.Text>();
        Assert.Equal("-1", text.text);
        float y = num.transform.position.y, a = text.color.a;
        Run("wait 0.5");
        Assert.True(num.transform.position.y > y && text.color.a < a);
        Run("wait 2");
        Assert.True(num == null);
    }

    [Fact]
    public void TouchesPlayTheirSoundsWhenTheClipsAreThere()
    {
        // With touch.wav gone, a tap on TouchProd logs no SE line. cancel.wav and ok.wav are still
        // played.
        File.Delete(Path.Combine(dataDir, "se/touch.wav"));
        Assert.DoesNotContain("SE ", Run("tap HomeScene/TouchProd"));
        Run("tap HomeScene/Footer/bt_home", "wait 0.1");
        Assert.Contains("SE se/cancel.wav", Run("tap CharaShopCanvas/bt_close"));
        // Expects the loaded sound size to equal the size of cancel.wav's file.
        Assert.Equal(new FileInfo(Path.Combine(dataDir, "se/cancel.wav")).Length, SoundManager.soundAmountSize);
        Assert.Contains("SE se/ok.wav", Run("tap HomeScene/Footer/bt_share"));
    }
}
