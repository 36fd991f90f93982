using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using ServerStub;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

// Start, server and downloads: the loading, the saved game, the time away and the chips kept on the server.
public class ServerTests : TestGame
{
    // a player past the first-start tutorial and the one-time popups, saved as the game saves, started again
    void Veteran()
    {
        Run("wait 5");
        for (int i = 0; i < App.isTutorial.Length; i++) App.isTutorial[i] = true;
        foreach (var k in new[] { "backfloor", "boss", "shop", "story", "share", "gameover" })
            PlayerPrefs.SetInt("looked_tutorial_" + k + "_popup_complete", 1);
        UserDataManager.instance.AppToUser();
        User.Save();
        Player.Start(dataDir);
        Run("wait 5");
    }

    static readonly string served = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "server/files/la_EN/la_EN.txt"));

    [Fact]
    public void StartDownloadsTheArchivesWithItsCounterAndUnpacksThemThenShowsHome()
    {
        var counters = new List<string>();
        var show = Run("show");
        for (int i = 0; i < 1000 && !show.Contains("scene HomeScene"); i++)
        {
            var counter = Regex.Match(show, "ShowDownloadZIP \"(.*)\"").Groups[1].Value;
            if (counter != "" && (counters.Count == 0 || counters.Last() != counter)) counters.Add(counter);
            show = Run("wait 0.03", "show");
        }
        Assert.Contains("scene HomeScene", show);
        // se in 3 parts (the first fetched before the counter), icon in 1, item_popup in 2
        Assert.Equal(new[] { "2/3", "3/3", "2/2" }, counters);
        foreach (var f in new[] { "se/touch.wav", "se/ok.wav", "se/cancel.wav", "share_icon.png", "item_popup/item_thum_4.png" })
            Assert.True(File.Exists(Path.Combine(dataDir, f)), f);
        Assert.Null(GameObject.Find("LoadingRoot"));

        // the language text cached, the tables from the bundled copy, the server's settings bound
        Assert.Equal(served, File.ReadAllText(Path.Combine(dataDir, "la_EN/la_EN.txt")));
        Assert.Equal("10", App.GetLang("continue_cost"));
        Assert.Equal(Resources.Load<TextAsset>("la_EN/tableFloor").text.Trim().Split('\n').Length - 1, App.stagedata.Length);
        Assert.Equal("10", Server.GetBind("reviewPoint"));
        Assert.Equal("", Server.GetBind("no_such_key"));
        Assert.True(App.isInit);
        Assert.Same(GameObject.Find("BOSS/Anim/Image"), App.BOSS);
        Assert.Equal(15, App.MY_CHARA.Length);
    }

    [Fact]
    public void TheDownloadedLanguageTextAppliesOnlyWhenAsNewAsTheCachedOne()
    {
        Run("wait 5");
        var cache = Path.Combine(dataDir, "la_EN/la_EN.txt");

        // a newer cached copy stays in use; the file takes the download all the same
        File.WriteAllText(cache, "update_date,29990101\ncontinue_cost,99\n");
        Player.Start(dataDir);
        Run("wait 5");
        Assert.Equal("99", App.GetLang("continue_cost"));
        Assert.Equal(served, File.ReadAllText(cache));

        // an older cached copy is replaced by the download
        File.WriteAllText(cache, "update_date,20000101\ncontinue_cost,99\n");
        Player.Start(dataDir);
        Run("wait 5");
        Assert.Equal("10", App.GetLang("continue_cost"));
    }

    [Fact]
    public void ASecondStartRestoresFloorGoldAndCharacters()
    {
        Run("wait 5");
        App.floor = 7;
        App.stage = 7;
        App.prod = 12345;
        App.charaNum[1] = 3;
        UserDataManager.instance.AppToUser();
        User.Save();
        Run("send InputManager OnReview", "wait 0.5", "tap ReviewPopup/Buttons/bt_review", "wait 2");

        Player.Start(dataDir);
        var show = Run("wait 5", "show");
        Assert.Contains("scene HomeScene", show);
        Assert.Contains("FloorCounter/1 [Image/UI/7]", show);
        Assert.Contains("ProdCounter \"12345\"", show);
        Assert.Equal(3, App.charaNum[1]);
        // the bought rabbit stands on its place, the chips are kept on the server
        Assert.Contains("HomeScene/Chara_1/Anim/Image [Image/chara/usagi", show);
        Assert.Equal(10, User.chip);

        // another data folder is another player
        Player.Start(dataDir + "_other");
        Run("wait 5");
        Assert.Equal(0, User.chip);
        Directory.Delete(dataDir + "_other", true);
    }

    [Fact]
    public void TimeAwayShortensTheCooldownAndPaysGoldOnlyAfterALongAbsence()
    {
        Veteran();
        var cooldown = App.spAttackTimer;
        var gold = App.prod;

        // a short absence: the notification comes and goes, the cooldown runs, no gold
        var away = Run("background 60");
        var id = Regex.Match(away, "Notification (\\d+) after 600s every 600s: The tower: ").Groups[1].Value;
        Assert.Contains("Notification " + id + " cancelled", away);
        Assert.Empty(SylaRiaFramework.Sample.LocalNotification.scheduled);
        Assert.InRange(cooldown - App.spAttackTimer, 59f, 62f);
        Assert.DoesNotContain("earned", away);
        Assert.Equal(gold, App.prod);

        // an hour: the enemy's gold for each of the six intervals, and the cooldown over
        away = Run("background 3600");
        var earned = Calc.GetEnemyGold(App.floor) * new BigInteger(6);
        Assert.Contains("Dialog \"While you were away your party earned " + BigDecimal.DecimalToString(earned) + " gold.\"", away);
        Assert.Equal(gold + earned, App.prod);
        Assert.Equal(0f, App.spAttackTimer);

        // with no interval the absence pays for one
        App.UpdateLang("repeating_interval", string.Empty);
        Assert.Contains(BigDecimal.DecimalToString(Calc.GetEnemyGold(App.floor)) + " gold.", Run("background 3600"));
    }

    static void Clear()
    {
        for (int i = 0; i < 500 && !App.isClearAnim; i++) Run("tap HomeScene/TouchProd");
        Assert.True(App.isClearAnim);
    }

    [Fact]
    public void ReviewsPayChipsThroughTheServerOnce()
    {
        GameServer.chip = 3;
        Veteran();

        // the review popup pays once
        Run("send InputManager OnReview", "wait 0.5");
        Assert.Contains("OpenURL https://example.com/review", Run("tap ReviewPopup/Buttons/bt_review", "wait 2"));
        Assert.Equal(13, GameServer.chip);
        Assert.Equal(13, User.chip);
        Run("tap ReviewPopup/Buttons/bt_review", "wait 2");
        Assert.Equal(13, GameServer.chip);

        // the review prompt after a clear, shown once
        Clear();
        Assert.Contains("Dialog \"Enjoying the game? Write a review and get 10 chips!\"", Run("wait 5"));
        Run("answer yes", "wait 2");
        Assert.Equal(23, GameServer.chip);
        Clear();
        Assert.DoesNotContain("Enjoying", Run("wait 5"));
    }

    static void Defeat()
    {
        for (int i = 0; i < 60 && App.nowPopupObj == null; i++) Run("wait 1");
        Assert.Contains("popup GameOverPopup", Run("show"));
    }

    [Fact]
    public void ContinuingAfterDefeatSpendsChipsOnTheServerOrTellsTheShortage()
    {
        GameServer.chip = 15;
        Veteran();
        // floor 2: the continue button is hidden on floors ending in 1
        Clear();
        Run("wait 5");
        Defeat();
        Run("tap GameOverPopup/Continue/bt_continue", "wait 1");
        Assert.Equal(5, GameServer.chip);
        Assert.Equal(5, User.chip);
        var show = Run("show");
        Assert.Contains("popup -", show);
        Assert.Matches("FriendHPText \"9[5-9]/100\"", show);

        Defeat();
        var shortage = Run("tap GameOverPopup/Continue/bt_continue", "wait 1");
        Assert.Contains("Dialog \"You need 5 more chips.\"", shortage);
        Assert.Equal(5, GameServer.chip);
        Assert.Contains("popup GameOverPopup", Run("show"));
    }
}
