/*
 * Checks that a start reaches the home scene on floor 1 with the gold counter and the friend HP
 * shown, and that a tap on the battle field lowers the enemy HP read from the show output.
 */
using System.Text.RegularExpressions;
using Xunit;

public class StartTests : TestGame
{
    static long EnemyHP(string show)
    {
        // Takes the digits before the slash in EnemyHPText; with no match the value is empty and
        // long.Parse throws.
        return long.Parse(Regex.Match(show, "EnemyHPText \"(\\d+)/").Groups[1].Value);
    }

    [Fact]
    public void StartReachesHomeAndATapLowersTheEnemyHP()
    {
        var home = Run("wait 5", "show");
        Assert.Contains("scene HomeScene", home);
        Assert.Contains("GameRoot/HomeScene/FloorCounter/1 [Image/UI/1]", home);
        Assert.Matches("HomeScene/ProdCounter \"\\d", home);
        Assert.Matches("HomeScene/FriendHPText \"\\d+/\\d+\"", home);

        // the first two tutorial popups, then a tap on the battle field
        Run("send TutorialPopup OnClose", "wait 1", "send TutorialPopup OnClose", "wait 3");
        var before = EnemyHP(Run("show"));
        Run("tap HomeScene/TouchProd", "wait 1");
        Assert.True(EnemyHP(Run("show")) < before);
    }
}
