public enum PathfindersType
{
    A_Star,
    WaypointBased
}

// The board is hexes only: the A* search over them is the waypoint pathfinder's, here under its other name.
public class Pathfinder
{
    public static WaypointPathfinder Instance
    {
        get { return WaypointPathfinder.Instance; }
    }
}
