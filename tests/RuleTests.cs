/*
 * Calls WaypointPathfinder directly on Lvl1 to check its shortest paths, costs and deleteTar flag,
 * the order in which nested requests are answered, and how a used fake target frees its hex.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules that the game rests on: the pathfinder's answers and the state of a hex.
public class RuleTests : Scene
{
    [Fact]
    public void ThePathfinderAnswersTheShortestWayOverFreeHexes()
    {
        Start("Lvl1");
        WaypointPathfinder wp = WaypointPathfinder.Instance;
        Assert.Same(wp, Pathfinder.Instance);
        Vector3 square = Node(0).dia.transform.position;
        List<Vector3> path = null;
        // The callback runs before InsertInQueue returns here. The path from 11 has 7 points: it
        // starts at neighbour 10, ends on the square's own position and costs 6.
        wp.InsertInQueue(Node(11).position, square, p => path = p);
        Assert.Equal(7, path.Count);
        Assert.Equal(Node(10).position, path[0]);
        Assert.Equal(square, path[6]);
        Assert.Equal(6, wp.currentCost, 3);
        Assert.False(wp.deleteTar);

        wp.InsertInQueue(Node(1).position, square, p => path = p);
        Assert.Equal(new[] { Node(0).position, square }, path);

        // With 10 blocked, the path starts through 5 instead.
        Node(10).blocked = true;
        wp.InsertInQueue(Node(11).position, square, p => path = p);
        Assert.Equal(Node(5).position, path[0]);
        Assert.DoesNotContain(Node(10).position, path);

        // With 6 and 1 also blocked there is no way through, so the answer is empty and deleteTar
        // is set.
        Node(6).blocked = Node(1).blocked = true;
        wp.InsertInQueue(Node(11).position, square, p => path = p);
        Assert.True(wp.deleteTar);
        Assert.Empty(path);
    }

    [Fact]
    public void RequestsMadeWhileAnsweringAreAnsweredAfterInOrder()
    {
        Start("Lvl1");
        WaypointPathfinder wp = WaypointPathfinder.Instance;
        List<string> answered = new List<string>();
        wp.InsertInQueue(Node(11).position, Node(0).position, p =>
        {
            // A request made inside a callback waits until the current one is answered, so "first"
            // is added before "second".
            wp.InsertInQueue(Node(2).position, Node(0).position, q => answered.Add("second " + q.Count));
            answered.Add("first " + p.Count + " " + System.Math.Round(wp.currentCost));
        });
        Assert.Equal(new[] { "first 7 6", "second 3" }, answered);
    }

    [Fact]
    public void AUsedFakeTargetFreesItsHexAndUndoGivesItBack()
    {
        Start("Lvl1");
        // After e0 uses the fake on 5 and walks on, 5 can be blocked. Three undos put e0 back on
        // 11 and restore the fake target, whose hex then refuses a tap.
        Do("FakeTarPwr", "5", "2", "3");
        Assert.NotEqual(5, Hex("e0"));
        Do("5");
        Assert.True(Node(5).blocked);
        Do("Undo", "Undo", "Undo");
        Assert.Equal(11, Hex("e0"));
        Assert.True(Find<GameManager>().targs[1].activeSelf);
        int shakes = Shakes();
        Do("5");
        Assert.False(Node(5).blocked);
        Assert.Equal(shakes + 1, Shakes());
    }
}
