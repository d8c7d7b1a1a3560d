/*
 * Turns the board's hexes into a graph and answers path requests over it. Started measures one hex
 * step as the smallest distance between two centres, links each hex to the others within 1.1
 * steps, then colours every hex. InsertInQueue answers requests one at a time in the order they
 * arrive, and a request made from inside a callback is queued rather than run nested. Each answer
 * runs FindPath, an A* search that never enters a blocked hex, and sets deleteTar (and currentCost
 * on success) before the callback runs, so the callback can read them for its own request. Awake
 * publishes the component as Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaypointPathfinder : MonoBehaviour
{
    public static WaypointPathfinder Instance;

    public List<WaypointNode> nodes;    //the board's hexes
    public bool deleteTar;              //last request's end can't be reached
    public float currentCost;           //cost of the path last handed out

    List<Vector3> starts = new List<Vector3>();
    List<Vector3> ends = new List<Vector3>();
    List<Action<List<Vector3>>> dones = new List<Action<List<Vector3>>>();
    bool answering;

    void Awake()
    {
        Instance = this;
    }

    public void Started(bool dark)
    {
        float step = float.MaxValue;        //one hex step: the nearest two centres
        for (int i = 0; i < nodes.Count; i++)
        {
            nodes[i].position = nodes[i].transform.position;
            for (int j = 0; j < i; j++)
            {
                if (Vector3.Distance(nodes[i].position, nodes[j].position) < step)
                {
                    step = Vector3.Distance(nodes[i].position, nodes[j].position);
                }
            }
        }
        for (int i = 0; i < nodes.Count; i++)
        {
            // The 10% margin still admits spacings a little over the smallest; the next ring of a
            // hex grid lies about 1.73 steps away, so only the six adjacent hexes qualify.
            nodes[i].neighbors = nodes.FindAll(n => n != nodes[i] && Vector3.Distance(n.position, nodes[i].position) < step * 1.1f);
            nodes[i].StartColor(dark);
        }
    }

    public void InsertInQueue(Vector3 start, Vector3 end, Action<List<Vector3>> done)
    {
        starts.Add(start);
        ends.Add(end);
        dones.Add(done);
        if (answering)
        {
            return;
        }
        // While this flag is set, a callback that calls InsertInQueue only appends, and the loop
        // below picks its request up next.
        answering = true;
        while (dones.Count > 0)         //in the order they came, also those asked while answering
        {
            Vector3 s = starts[0], e = ends[0];
            Action<List<Vector3>> d = dones[0];
            starts.RemoveAt(0);
            ends.RemoveAt(0);
            dones.RemoveAt(0);
            List<Vector3> path = FindPath(s, e);
            // A failed search hands the callback an empty list, never null, and leaves currentCost
            // at the previous path's value.
            deleteTar = path == null;
            d(path ?? new List<Vector3>());
        }
        answering = false;
    }

    //A* over the free hexes, cost = distance walked; the path starts after the start hex and ends with end
    List<Vector3> FindPath(Vector3 start, Vector3 end)
    {
        // Both points snap to the nearest hex. The start hex is never checked for blocked. When
        // they snap to the same hex, the path is just [end] at cost 0.
        WaypointNode from = Nearest(start), to = Nearest(end);
        Dictionary<WaypointNode, float> cost = new Dictionary<WaypointNode, float>();
        Dictionary<WaypointNode, WaypointNode> came = new Dictionary<WaypointNode, WaypointNode>();
        List<WaypointNode> open = new List<WaypointNode>();
        cost[from] = 0;
        open.Add(from);
        while (open.Count > 0)
        {
            WaypointNode cur = open[0];
            foreach (WaypointNode n in open)
            {
                // Linear scan for the lowest walked cost plus straight distance. Straight distance
                // never exceeds any walk to the target, so the first time the target is taken its
                // cost is the least.
                if (cost[n] + Vector3.Distance(n.position, to.position) < cost[cur] + Vector3.Distance(cur.position, to.position))
                {
                    cur = n;
                }
            }
            open.Remove(cur);
            if (cur == to)
            {
                currentCost = cost[to];
                List<Vector3> path = new List<Vector3>();
                path.Add(end);
                // Walks back through came and prepends each hex, stopping before from so the start
                // hex is left out. For A→B→C it gives [B, C, end], with the exact end point after
                // C's centre.
                for (WaypointNode n = to; n != from; n = came[n])
                {
                    path.Insert(0, n.position);
                }
                return path;
            }
            foreach (WaypointNode n in cur.neighbors)
            {
                float c = cost[cur] + Vector3.Distance(cur.position, n.position);
                // A blocked target is never reached, so the search empties open and returns null.
                if (!n.blocked && (!cost.ContainsKey(n) || c < cost[n]))
                {
                    cost[n] = c;
                    came[n] = cur;
                    if (!open.Contains(n))
                    {
                        open.Add(n);
                    }
                }
            }
        }
        return null;
    }

    WaypointNode Nearest(Vector3 pos)
    {
        // An empty node list throws here.
        WaypointNode near = nodes[0];
        for (int i = 1; i < nodes.Count; i++)
        {
            if (Vector3.Distance(nodes[i].position, pos) < Vector3.Distance(near.position, pos))
            {
                near = nodes[i];
            }
        }
        return near;
    }
}
