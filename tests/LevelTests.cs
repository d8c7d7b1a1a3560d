/*
 * Plays short input scripts on Lvl1 to Lvl3 and checks blocking, triangle moves, losing and
 * winning, every power with its undo, and the camera's scene changes. Each test calls Start, feeds
 * inputs with Do, and reads the state back through Node, Hex, Shakes and Asked from the Scene
 * base. A second Start inside a test begins a fresh level, so later asserts never see the earlier
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Levels: GameManager, MainCam and the hexes, triangles and pathfinder that they drive.
public class LevelTests : Scene
{
    [Fact]
    public void ABlockedHexGivesEachTriangleAStepTowardsItsNearestSquare()
    {
        Start("Lvl2");
        // A single tap on hex 12 is one turn, and each triangle then moves one hex: e0 from 7 to 6
        // and e1 from 23 to 22, the starting hexes shown by the undo test.
        Do("12");
        Assert.True(Node(12).blocked);
        Assert.Equal(6, Hex("e0"));      // along row 0 to the square at 0
        Assert.Equal(22, Hex("e1"));     // along row 2 to the square at 16
        // After one plain block the turn record holds the single entry 0; a used fake target adds
        // its hex number as well.
        Assert.Equal(new[] { 0 }, Find<GameManager>().turnsActs);
    }

    [Fact]
    public void ATapOnASquareATriangleOrABlockedHexBlocksNothingAndShakesTheCamera()
    {
        Start("Lvl1");
        GameManager gm = Find<GameManager>();
        // Hex 0 holds a square and 11 holds e0, so neither blocks. The first tap on 2 blocks it
        // and moves e0 from 11 to 10, and the second tap on the blocked 2 is refused. The three
        // refused taps play the camera sound three times.
        Do("0", "11", "2", "2");
        Assert.False(Node(0).blocked);
        Assert.False(Node(11).blocked);
        Assert.Equal(10, Hex("e0"));
        Assert.Equal(new[] { 0 }, gm.turnsActs);
        Assert.Equal(3, Shakes());
        // Undo takes back the one real turn: hex 2 is free again, e0 is back on 11, and the turn
        // record and the blocked list are both empty.
        Do("Undo");
        Assert.False(Node(2).blocked);
        Assert.Equal(11, Hex("e0"));
        Assert.Empty(gm.turnsActs);
        Assert.Empty(gm.nodesBlckd);

        // e1 stays frozen on 13 when e0 walks off: the hex is still taken
        Start("Lvl2");
        // The fake target goes on 13, and the taps on 3 and 19 are two turns. Freezing e1 before
        // the turn on 1 keeps it where it stands.
        Do("FakeTarPwr", "13", "3", "19", "FreezeEnPwr", "e1", "1");
        Assert.Equal(13, Hex("e1"));
        Assert.NotEqual(13, Hex("e0"));
        int shakes = Shakes();
        // A tap on the hex under the frozen e1 is refused like any occupied hex: nothing blocks,
        // and the camera sound plays once more.
        Do("13");
        Assert.False(Node(13).blocked);
        Assert.Equal(shakes + 1, Shakes());
    }

    [Fact]
    public void ATriangleOnASquareEndsTheGameAndUndoLeadsOut()
    {
        Start("Lvl1");
        // After these six taps e0 stands on hex 0, the square, so the game is over, the undo
        // animation plays and the background changes colour.
        Do("1", "2", "3", "4", "5", "11");
        GameManager gm = Find<GameManager>();
        Assert.True(gm.gameOverUndo);
        Assert.Equal(0, Hex("e0"));
        Assert.Equal("(147,147,147)", Camera.main.backgroundColor.ToString());
        Assert.Equal("UndoAnim", gm.undoAnim.playing);
        Assert.True(Asked("com.selrobex.KdTool.failLevel(1_1)"));
        // While the game is over a tap blocks nothing.
        Do("8");
        Assert.False(Node(8).blocked);
        // Undo after a loss clears the game-over flag, shows the square on hex 0 again and moves
        // e0 off it. The background returns to the colour used outside dark mode, so taps block
        // again.
        Do("Undo");
        Assert.False(gm.gameOverUndo);
        Assert.True(Node(0).dia.activeSelf);
        Assert.NotEqual(0, Hex("e0"));
        Assert.Equal("(218,220,220)", Camera.main.backgroundColor.ToString());
        Do("8");
        Assert.True(Node(8).blocked);
    }

    [Fact]
    public void TrappingEveryTriangleWinsAndLoadsTheNextLevel()
    {
        Start("Lvl2");
        // Blocking 2, 10 and 18 traps both triangles, so the level is won at once and Lvl3 loads.
        // A win without the extra power stores 2 for the level and sets NoExtLvl to 1; the
        // extra-power test stores 1 and 0 instead. TurnedHex reads 3 after the three blocks.
        Do("2", "10", "18");
        Assert.Equal("Lvl3", SceneName());
        Assert.Equal(2, PlayerPrefs.GetInt("Lvl2"));
        Assert.Equal(1, PlayerPrefs.GetInt("NoExtLvl"));
        Assert.Equal(3, PlayerPrefs.GetInt("TurnedHex"));
        Assert.True(Asked("com.selrobex.KdTool.startLevel(1_2)"));
    }

    [Fact]
    public void ADoublerMovesTwoHexesATurnAndTheLastLevelLeadsBackToTheMenu()
    {
        Start("Lvl3");
        // On Lvl3 one turn moves e0 two hexes, to 13.
        Do("3");
        Assert.Equal(13, Hex("e0"));
        // Winning this level loads the levels menu, not a next level, and sets From to 3.
        Do("11");
        Assert.Equal("Lvls", SceneName());
        Assert.Equal(3, PlayerPrefs.GetInt("From"));
    }

    [Fact]
    public void UndoTakesBackEachKindOfAction()
    {
        Start("Lvl2");
        GameManager gm = Find<GameManager>();
        Do("12", "Undo");
        Assert.False(Node(12).blocked);
        Assert.Equal(7, Hex("e0"));
        Assert.Equal(23, Hex("e1"));
        // Undoing a freeze gives the power back, so one freeze is left, and resets the sprite to
        // the normal triangle.
        Do("FreezeEnPwr", "e0", "Undo");
        Assert.Equal(1, gm.FreezePwr);
        Assert.Equal("triangle", GameObject.Find("e0").GetComponentInChildren<SpriteRenderer>().sprite.name);
        // After the undo, targs holds only the level's two squares.
        Do("FakeTarPwr", "4", "Undo");
        Assert.Single(gm.faketargs);
        Assert.Equal(2, gm.targs.Count);
        Do("DoubleMPwr", "12", "Undo");
        Assert.Equal(1, gm.DoublePwr);
        Assert.False(Node(12).blocked);
        Do("DeleteSqPwr", "0", "Undo");
        Assert.Equal(1, gm.deletePwr);
        Assert.True(Node(0).dia.activeSelf);
        // After this undo, deletePwr still reads 1 and the extra button can be pressed again.
        Do("ExtraPwr 3", "Undo");
        Assert.Equal(1, gm.deletePwr);
        Assert.True(gm.Extrabutton.interactable);
        Assert.Empty(gm.turnsActs);
        // With every action undone, a block on 12 moves e0 to 6, the same as in the first test.
        Do("12");
        Assert.Equal(6, Hex("e0"));
    }

    [Fact]
    public void AFrozenTriangleSitsOutAndItsSpriteCountsDown()
    {
        Start("Lvl1");
        GameManager gm = Find<GameManager>();
        // Freezing uses the one freeze power and recolours its button. The sprite name carries the
        // count, starting at 2.
        Do("FreezeEnPwr", "e0");
        SpriteRenderer sr = GameObject.Find("e0").GetComponentInChildren<SpriteRenderer>();
        Assert.Equal("frozen 2", sr.sprite.name);
        Assert.Equal(0, gm.FreezePwr);
        Assert.Equal("(199,200,200)", gm.Freezebutton.GetComponent<Image>().color.ToString());
        // On the first turn after freezing e0 stays on 11 and the count drops to 1. On the next
        // turn the normal sprite is back and e0 moves to 10.
        Do("3");
        Assert.Equal(11, Hex("e0"));
        Assert.Equal("frozen 1", sr.sprite.name);
        Do("4");
        Assert.Equal("triangle", sr.sprite.name);
        Assert.Equal(10, Hex("e0"));
    }

    [Fact]
    public void AFakeTargetDrawsTheTriangleAndIsUsedUp()
    {
        Start("Lvl1");
        GameManager gm = Find<GameManager>();
        // The fake target becomes the second entry of targs, tagged fake, at hex 5's position.
        Do("FakeTarPwr", "5");
        GameObject fake = gm.targs[1];
        Assert.Equal("fake", fake.tag);
        Assert.Equal(Node(5).transform.position, fake.transform.position);
        // After one turn e0 is on 5, the fake is hidden, hex 5 is in the turn record and targs
        // holds only the square again.
        Do("2");
        Assert.Equal(5, Hex("e0"));
        Assert.False(fake.activeSelf);
        Assert.Contains(5, gm.turnsActs);
        Assert.Single(gm.targs);
        Do("3");
        Pathfinding e0 = GameObject.Find("e0").GetComponent<Pathfinding>();
        Assert.NotEqual(5, Hex("e0"));
        // The path's last point is the square's position.
        Assert.Equal(Node(0).dia.transform.position, e0.Path[e0.Path.Count - 1]);
    }

    [Fact]
    public void ADoubleMoveGivesTwoBlocksBeforeTheTrianglesMove()
    {
        Start("Lvl1");
        // The first of the two blocks leaves e0 on 11. The second ends the turn, and e0 moves
        // once, to 10.
        Do("DoubleMPwr", "3");
        Assert.Equal(11, Hex("e0"));
        Assert.Equal(0, Find<GameManager>().DoublePwr);
        Do("4");
        Assert.Equal(10, Hex("e0"));
        Assert.True(Node(3).blocked && Node(4).blocked);
    }

    [Fact]
    public void ADeletedSquareIsGoneAndTheTrianglesAimElsewhere()
    {
        Start("Lvl2");
        GameManager gm = Find<GameManager>();
        GameObject square0 = Node(0).dia;
        // Deleting the square on 0 hides it and uses the power. On the next turn e0's targets
        // leave it out and its path ends at the square on 16.
        Do("DeleteSqPwr", "0");
        Assert.False(square0.activeSelf);
        Assert.Equal(0, gm.deletePwr);
        Do("12");
        Pathfinding e0 = GameObject.Find("e0").GetComponent<Pathfinding>();
        Assert.DoesNotContain(square0, e0.targets);
        Assert.Equal(Node(16).dia.transform.position, e0.Path[e0.Path.Count - 1]);

        // with no square left the level is won at once
        Start("Lvl1");
        Do("DeleteSqPwr", "0");
        Assert.Equal("Lvl2", SceneName());
    }

    [Fact]
    public void TheExtraPowerAsksForTheVideoAndAWinWithItIsKeptAsOne()
    {
        Start("Lvl1");
        GameManager gm = Find<GameManager>();
        // ExtraPwr 1 sends a video request, and the freeze power then reads 2 on the counter and
        // on the button label. A second press is refused, as the text Do returns shows.
        Do("ExtraPwr 1");
        Assert.True(Asked("com.selrobex.KdTool.showKds(video, 4)"));
        Assert.Equal(2, gm.FreezePwr);
        Assert.Equal("2", gm.Freezebutton.GetComponentInChildren<Text>().text);
        Assert.True(gm.canFreeze);
        Assert.StartsWith("ExtraPwr 1 can't be pressed now\n", Do("ExtraPwr 1"));
        // A win that used the extra power stores 1 for Lvl1 and 0 for NoExtLvl.
        Do("2", "8");
        Assert.Equal(1, PlayerPrefs.GetInt("Lvl1"));
        Assert.Equal(0, PlayerPrefs.GetInt("NoExtLvl"));
    }

    [Fact]
    public void TheCameraSlidesInRestartsAndLeavesForTheMenu()
    {
        Start("Lvl1");
        // With From at 1 before the load, the camera slides in: the level text is hidden, the
        // buttons animate, the camera sits near x −0.4 with a size under 5.22, and From is then
        // cleared to 0.
        PlayerPrefs.SetInt("From", 1);
        Do("load Lvl1");
        MainCam mc = Find<MainCam>();
        Assert.False(mc.lvlText.activeSelf);
        Assert.Equal("ButtonsAnim", mc.buttons.playing);
        Assert.InRange(mc.transform.position.x, -0.42f, -0.38f);
        Assert.True(Camera.main.orthographicSize < 5.22f);
        Assert.Equal(0, PlayerPrefs.GetInt("From"));
        // Rest reloads the same level, so hex 2 is free again.
        Do("2", "Rest");
        Assert.Equal("Lvl1", SceneName());
        Assert.False(Node(2).blocked);
        Do("MainMenu");
        Assert.Equal("Lvls", SceneName());
        // A plain esc in a level goes back to the menu, while the input "esc 2" ends in a quit
        // request.
        Do("load Lvl1", "esc");
        Assert.Equal("Lvls", SceneName());
        Do("load Lvl1", "esc 2");
        Assert.True(Asked("Application.Quit"));
    }
}
