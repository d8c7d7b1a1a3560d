/*
 * Tests drive the endless mode through the Scene helpers: Start loads a board by name, Do replays
 * node taps, button names and commands such as "load Run", and the asserts read texts, components,
 * PlayerPrefs and Engine.asked. Boards added in the static constructor are found by Start and
 * "load" under "Run" and "Ring". Some checks compare counts before and after a step, since
 * Engine.asked and the shake count grow over a test.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The endless mode: GameManEndless, PathfindingEndless, GOMenu and AdMngr with the hexes' endless side.
public class EndlessTests : Scene
{
    // A long run: the triangle starts far from the squares, so that turns can pass.
    static EndlessTests()
    {
        Scenes.boards["Run"] = "Endless Endless 2 o.....o.o.o.o.o.o" + new string('.', 33) + " " + new string('.', 49) + "A";
        // The square on the board has one way in; every waiting square lies close to the triangle.
        Scenes.boards["Ring"] = "Endless Endless 2 o .ooo oAo ooo";
    }

    /// <summary>
    /// Gives count node names counting down; Taps(48, 19) gives "48" to "30", which after "49"
    /// makes twenty taps.
    /// </summary>
    static List<string> Taps(int from, int count)
    {
        List<string> taps = new List<string>();
        for (int i = 0; i < count; i++) taps.Add((from - i).ToString());
        return taps;
    }

    [Fact]
    public void EachBlockIsATurnAndEveryTwentiethAddsSquares()
    {
        Start("Run");
        Do("49");
        Assert.Equal("1", Text("score"));
        Assert.Equal(1, Find<GameManEndless>().bonusSli.value);
        // With the first tap these make twenty, so the bonus slider is expected back at 0 and one
        // to three squares added.
        Do(Taps(48, 19).ToArray());
        Assert.Equal("20", Text("score"));
        Assert.Equal(0, Find<GameManEndless>().bonusSli.value);
        Assert.InRange(int.Parse(Text("squares")), 1, 3);
    }

    [Fact]
    public void BlocksRunOutAndUndoTakesBackThreeTurnsAtMost()
    {
        Start("Run");
        GameManEndless gme = Find<GameManEndless>();
        Do(Taps(49, 10).ToArray());
        // Ten taps from 49 to 40 have passed, so the oldest block, on node 49, is expected gone
        // from the node and from nodesBlckd.
        Assert.False(Node(49).blocked);
        Assert.DoesNotContain(Node(49), gme.nodesBlckd);
        Assert.Equal(9, Node(48).ucount);
        int shakes = Shakes();
        // Node 40 is still blocked from the last tap, so this tap is expected to give one shake
        // and no score.
        Do("40");
        Assert.Equal(shakes + 1, Shakes());
        Assert.Equal("10", Text("score"));
        Do("Undo");
        Assert.False(Node(40).blocked);
        Assert.Equal(1, Node(41).ucount);
        Assert.Equal("9", Text("score"));
        // The second and third undo take the score from 9 to 7 and the undos to 0, so the fourth
        // is refused with a message and a shake.
        Do("Undo", "Undo");
        Assert.Equal("7", Text("score"));
        Assert.Equal("0", Text("undos"));
        shakes = Shakes();
        Assert.Contains("text bottom \"no undos left\" was shown for a while", Do("Undo"));
        Assert.Equal(shakes + 1, Shakes());
        Assert.Equal("7", Text("score"));
    }

    [Fact]
    public void NewSquaresComeAsTurnsPassAndASquareCutOffIsSaved()
    {
        Start("Run");
        GameManEndless gme = Find<GameManEndless>();
        // After these two taps the square on node 0 is expected hidden and not among targs, with
        // one other square waiting.
        Do("1", "50");
        Assert.False(Node(0).dia.activeSelf);
        Assert.Equal("1", Text("squares"));
        Assert.Contains(12, gme.turnsActs);
        Assert.Single(gme.targs);
        Assert.NotEqual(Node(0).dia, gme.targs[0]);
        Do(Taps(49, 5).ToArray());
        Assert.Equal(2, gme.targs.Count);
        Assert.Equal(2, gme.turnsActs.FindAll(a => a == 11).Count);

        // The Ring board is loaded within the same test, and its one tap must leave turnsActs
        // exactly as listed.
        Do("load Ring", "1");
        Assert.Equal("1", Text("squares"));
        Assert.Single(Find<GameManEndless>().targs);
        Assert.Equal(new[] { 0, 12, 11 }, Find<GameManEndless>().turnsActs);
    }

    [Fact]
    public void PowersArePaidInSquares()
    {
        Start("Run");
        // With no squares saved, both powers are refused and name their price.
        Assert.Contains("text bottom \"you need 2 squares\" was shown for a while", Do("DoubleMPwr"));
        Assert.Contains("text bottom \"you need 3 squares\" was shown for a while", Do("FakeTarPwr"));
        PlayerPrefs.SetInt("StSq", 5);
        // StSq gives five starting squares on reload; DoubleMPwr costs 2, leaving 3.
        Do("load Run", "DoubleMPwr", "49");
        Assert.Equal("3", Text("squares"));
        Assert.Equal(99, Hex("e0"));
        Do("48");
        Assert.NotEqual(99, Hex("e0"));
        // FakeTarPwr takes the last 3 squares and adds a target tagged fake; the undo after it
        // gives the 3 back.
        Do("FakeTarPwr", "47");
        Assert.Equal("0", Text("squares"));
        Assert.Contains(Find<GameManEndless>().targs, t => t.tag == "fake");
        Do("Undo");
        Assert.Equal("3", Text("squares"));
        Do("ExtraPwr 2", "46");
        GameManEndless gme = Find<GameManEndless>();
        Assert.Equal("", gme.Ftarbutton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal("fake", gme.targs[gme.targs.Count - 1].tag);
    }

    [Fact]
    public void AtTheEndOfTheRoundTheMenuShowsScoreHighScoreAndStartingSquares()
    {
        Start("Endless");
        // Three taps end this round, which then waits for an undo or LvlCont.
        Do("30", "40", "20");
        GameManEndless gme = Find<GameManEndless>();
        Assert.True(gme.gameOverUndo);
        Assert.Equal("undo or end the round", Text("bottom"));
        Do("LvlCont");
        Assert.Equal(1, gme.GoMenu.alpha);
        Assert.Equal("3", Text("menuScore"));
        Assert.Equal("3", Text("menuHighScore"));
        Assert.True(GameObject.Find("new").activeSelf);
        Assert.Equal("0 + 0", Text("menuSquares"));
        Assert.Equal(3, PlayerPrefs.GetInt("HighScoreEndless"));
        Assert.True(GameObject.Find("ShowRewardBasedVideo").activeSelf);
        // Counted over all of Engine.asked, so after the second round the total is 3.
        Assert.Single(Engine.asked.FindAll(a => a == "com.selrobex.KdTool.showKds(interstitial, 2)"));

        Do("RestEndls", "30", "40", "20", "LvlCont");
        Assert.Equal("3", Text("menuScore"));
        Assert.Equal("3", Text("menuHighScore"));
        // GameObject.Find skips inactive objects, so null means the "new" marker is hidden when
        // the score only equals the high score.
        Assert.Null(GameObject.Find("new"));
        Assert.Equal(3, Engine.asked.FindAll(a => a == "com.selrobex.KdTool.showKds(interstitial, 2)").Count);
    }

    [Fact]
    public void TheMenuDoublesTheRewardShowsTheLeaderboardAndLeads()
    {
        Start("Endless");
        Do("30", "40", "20", "LvlCont", "ShowRewardBasedVideo");
        Assert.True(Asked("com.selrobex.KdTool.showKds(video, 4)"));
        Assert.Equal("0 + 3", Text("menuSquares"));
        // The reward is given once: a second press is refused and the squares stay at 3.
        Assert.Contains("ShowRewardBasedVideo can't be pressed now", Do("ShowRewardBasedVideo"));
        Assert.Equal("0 + 3", Text("menuSquares"));
        Assert.Equal(3, PlayerPrefs.GetInt("StSq"));
        Do("Leaderboards");
        // A refused sign-in shows no board; once Social.accept is set, the score is reported and
        // the board shown.
        Assert.True(Asked("Social.Authenticate refused"));
        Assert.False(Asked("ShowLeaderboardUI"));
        Social.accept = true;
        Do("Leaderboards");
        Assert.True(Asked("Social.ReportScore 3 LEADERBOARD_ID_PLACEHOLDER"));
        Assert.True(Asked("PlayGamesPlatform.ShowLeaderboardUI LEADERBOARD_ID_PLACEHOLDER"));
        Do("MainMenuEndls");
        Assert.Equal("Lvls", SceneName());
    }

    [Fact]
    public void AdsFollowTheSavedChoiceUntilTurnedOff()
    {
        Start("Endless");
        AdMngr adm = Find<AdMngr>();
        Assert.Equal(0, adm.raInt);
        Do("Noads");
        Assert.Equal(1, adm.raInt);
        // With rmvd saved, a reloaded AdMngr is expected to start at 1.
        PlayerPrefs.SetInt("rmvd", 1);
        Do("load Endless");
        Assert.Equal(1, Find<AdMngr>().raInt);
    }

    /// <summary>
    /// Records each path handed to GetJSPath; the method is private, so the pathfinder can reach it
    /// only by its name.
    /// </summary>
    class JSReceiver : MonoBehaviour
    {
        public List<Vector3[]> paths = new List<Vector3[]>();

        void GetJSPath(Vector3[] path)
        {
            paths.Add(path);
        }
    }

    [Fact]
    public void FindJSPathHandsThePathToItsReceiverWithEitherPathfinder()
    {
        Start("Run");
        PathfindingEndless e0 = GameObject.Find("e0").GetComponent<PathfindingEndless>();
        JSReceiver receiver = e0.gameObject.AddComponent<JSReceiver>();
        e0.JS = true;
        Vector3[] ends = { Node(99).transform.position, Node(97).transform.position };
        e0.PathType = PathfindersType.A_Star;
        e0.FindJSPath(ends);
        e0.PathType = PathfindersType.WaypointBased;
        e0.FindJSPath(ends);
        Assert.Equal(2, receiver.paths.Count);
        // The expected path passes node 98, ends at node 97 and then at ends[1], the same point,
        // so the goal appears twice.
        Assert.Equal(new[] { Node(98).transform.position, Node(97).transform.position, ends[1] }, receiver.paths[0]);
        Assert.Equal(receiver.paths[0], receiver.paths[1]);
    }
}
