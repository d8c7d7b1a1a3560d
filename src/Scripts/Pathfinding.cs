/*
 * Moves one triangle of a level board toward the best of its target squares, one turn at a time.
 * TargetInitialize resets the search and TargetChooser asks the waypoint pathfinder for a path to
 * each target in turn. SetList takes each result, Changet keeps the shortest and cheapest, and
 * after the last target the chosen path is asked for again with canMove set. MoveOn's EndPath then
 * turns, steps and checks for arrival, and records each turn in positions and lookposs for
 * UndoPos. Taps freeze the triangle for two turns, which FreezeTimer counts down through
 * sprites[freezeTurn]. StartColor must run first, since it alone sets sr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Pathfinding : MonoBehaviour
{
    //Public fields
    public bool deletin;
    /// <summary>
    /// The squares and fakes this triangle may head for; entries are removed when taken, hidden or
    /// unreachable.
    /// </summary>
    public List<GameObject> targets;
    /// <summary>
    /// Hexes held, newest first and at most six; Start adds the starting hex, so undo never moves
    /// past it.
    /// </summary>
    public List<Vector3> positions;
    public GameManager gm;
    public Sprite[] sprites;

    /// <summary>
    /// True while the triangle has something to chase; false once no target is left.
    /// </summary>
    public bool dline;
    /// <summary>
    /// Look points, oldest first, added and trimmed together with positions.
    /// </summary>
    public List<Vector3> lookposs;
    /// <summary>
    /// False while targets are compared; true once the final path is asked for; cleared after the
    /// move.
    /// </summary>
    bool canMove;

    public List<Vector3> Path = new List<Vector3>();

    Vector3 dest;

    /// <summary>
    /// targnum is the chosen target, n the one whose path is being compared.
    /// </summary>
    int targnum;
    int n;
    /// <summary>
    /// Best path length and cost so far; TargetInitialize sets them high at each new search.
    /// </summary>
    int prev = 999;
    float curCost = 999;

    public GameObject[] diaParts;
    /// <summary>
    /// Frozen turns left, 0 to 2, and the index of the sprite shown.
    /// </summary>
    public int freezeTurn;
    float rand;

    /// <summary>
    /// Set when an undo refreezes a thawed triangle, so the next UndoPos at freezeTurn 1 moves it
    /// instead of refreezing it again.
    /// </summary>
    bool refreezing;
    public bool doubler;
    SpriteRenderer sr;
    Transform tr;
    /// <summary>
    /// Set after a fake is used or a target vanishes, so the next step replaces the newest look
    /// point with Path[0].
    /// </summary>
    bool lookedf;
    bool freezed;
    /// <summary>
    /// Set when a step reaches the target; a doubler then skips its second step and clears the
    /// flag.
    /// </summary>
    bool collied;

    void Start()
    {
        tr = GetComponent<Transform>();
        dline = true;
        positions.Add(tr.position);
    }

    public void StartColor(bool dark)
    {
        sr = GetComponentInChildren<SpriteRenderer>();
        if (dark)
        {
            sr.color = new Color32(75, 75, 75, 255);
        }
    }

    public void FindTarget()
    {
        dline = true;
        TargetInitialize();
    }


    /// <summary>
    /// A frozen triangle spends its turn in FreezeTimer; otherwise the search starts again from
    /// target 0.
    /// </summary>
    public void TargetInitialize()
    {
        if (freezeTurn <= 0)
        {
            if (targets.Count >= 0)
            {
                n = 0;
                prev = 9099;
                curCost = 9999;
                TargetChooser();
            }
        }
        else
        {
            FreezeTimer();
        }
    }


    /// <summary>
    /// From 2, freezeTurn drops to 1, shows sprites[1] and ends the turn; from 1 it drops to 0,
    /// rejoins enemsFreezed, reports TurnAction(3) and searches for a path in that same turn.
    /// </summary>
    void FreezeTimer()
    {
        freezeTurn--;
        sr.sprite = sprites[freezeTurn];
        if (freezeTurn <= 0)
        {
            freezed = false;
            gm.enemsFreezed.Add(this);
            gm.TurnAction(3);
            GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
            TargetInitialize();
        }
        else
        {
            gm.CanClickCont();
            gm.EnemPathSw(false);
        }
    }

    /// <summary>
    /// At 2, a freeze just made, it thaws at once; at 0, a thaw just made, it goes back to 1 and
    /// marks refreezing. At 1 only the sprite is set again.
    /// </summary>
    public void UndoFreeze()
    {
        if (freezeTurn == 2)
        {
            freezeTurn = 0;
            freezed = false;
            GetComponent<BoxCollider>().center = new Vector3(0, 0, 0);
        }
        else if (freezeTurn == 0)
        {
            freezed = true;
            GetComponent<BoxCollider>().center = new Vector3(0, 0, .5f);
            freezeTurn = 1;
            refreezing = true;
        }
        sr.sprite = sprites[freezeTurn];
    }

    /// <summary>
    /// Ten frames of turning toward Path[0], then the sprite shrinks from 0.5 to 0 at 2 per second,
    /// jumps to the hex and grows back.
    /// </summary>
    IEnumerator EndPath()
    {
        Quaternion targetRotation = Quaternion.LookRotation(Vector3.forward, Path[0] - tr.position);

        int z = 10;
        while (z > 0)
        {
            z--;
            // Each frame closes 20 × 0.02 = 0.4 of the angle left, so ten frames leave 0.6^10 of
            // it, about 0.6 percent.
            tr.rotation = Quaternion.Slerp(tr.rotation, targetRotation, 20f * 0.02f);
            yield return null;
        }

        if (Path.Count > 1)
        {
            float t = .5f;
            while (t > 0)
            {
                t = t - Time.deltaTime * 2f;
                sr.gameObject.transform.localScale = new Vector3(t, t);
                yield return null;
            }
            if (lookedf)
            {
                lookposs.RemoveAt(lookposs.Count - 1);
                lookposs.Add(Path[0]);
                lookedf = false;
            }
            tr.position = Path[0];
            // A path of two entries or fewer means this step arrived. A fake is hidden, removed
            // and reported as TurnAction(5); a square is hidden, the eaten part is shown and
            // GameOver is called.
            if (Path.Count <= 2)
            {
                if (targets[targnum].tag == "fake")
                {
                    if (targets[targnum].activeSelf)
                    {
                        targets[targnum].SetActive(false);
                        targets.RemoveAt(targnum);
                        gm.TurnAction(5);
                        diaParts[1].transform.position = tr.position;

                        // Turning it off then on enables it anew even when it was still active.
                        diaParts[1].SetActive(false);
                        diaParts[1].SetActive(true);
                    }
                    lookedf = true;
                }
                else
                {

                    if (targets[targnum].activeSelf)
                    {
                        targets[targnum].SetActive(false);
                        diaParts[0].transform.position = tr.position;
                        diaParts[0].SetActive(true);
                        gm.GameOver();
                    }
                    
                }
                collied = true;
            }
            else
            {
                // A non-doubler gives the click back after one step; a doubler does so after its
                // second step.
                if (!doubler)
                { gm.CanClickCont(); }
                tr.rotation = Quaternion.LookRotation(Vector3.forward, Path[1] - tr.position);
            }

            // A doubler records its first step only when that step arrived; otherwise its second
            // step records, so each turn adds one entry.
            if (!doubler)
            {
                positions.Insert(0, Path[0]);
                lookposs.Add(Path[1]);
                // Keeps six positions at most; the oldest position and the oldest look point go
                // together.
                if (positions.Count > 6)
                {
                    positions.RemoveAt(positions.Count - 1);
                    lookposs.RemoveAt(0);
                }
            }
            else
            {
                if (collied) {
                    positions.Insert(0, Path[0]);
                    lookposs.Add(Path[1]);
                    if (positions.Count > 6)
                    {
                        positions.RemoveAt(positions.Count - 1);
                        lookposs.RemoveAt(0);
                    }
                }
            }
            Path.RemoveAt(0);
            t = 0;
            while (t < .5f)
            {
                t = t + Time.deltaTime * 2f;
                sr.gameObject.transform.localScale = new Vector3(t, t);
                yield return null;
            }
            sr.gameObject.transform.localScale = new Vector3(.5f, .5f);
            // A doubler that has not arrived takes a second step the same way; if it did arrive,
            // collied is cleared for the next turn.
            if (doubler)
            {
                if (!collied)
                {
                    gm.EnSPlay();
                    float tt = .5f;
                    while (tt > 0)
                    {
                        tt = tt - Time.deltaTime * 2f;
                        sr.gameObject.transform.localScale = new Vector3(tt, tt);
                        yield return null;
                    }
                    tr.position = Path[0];
                    if (Path.Count <= 2)
                    {
                        if (targets[targnum].tag == "fake")
                        {
                            if (targets[targnum].activeSelf)
                            {
                                targets[targnum].SetActive(false);
                                targets.RemoveAt(targnum);
                                gm.TurnAction(5);
                                diaParts[1].transform.position = tr.position;

                                diaParts[1].SetActive(false);
                                diaParts[1].SetActive(true);
                            }
                            lookedf = true;
                        }
                        else
                        {

                            if (targets[targnum].activeSelf)
                            {
                                targets[targnum].SetActive(false);
                                diaParts[0].transform.position = tr.position;
                                diaParts[0].SetActive(true);
                                gm.GameOver();
                            }

                        }
                    }
                    else
                    {
                        gm.CanClickCont();
                        tr.rotation = Quaternion.LookRotation(Vector3.forward, Path[1] - tr.position);
                    }
                    positions.Insert(0, Path[0]);
                    lookposs.Add(Path[1]);
                    Path.RemoveAt(0);
                    if (positions.Count > 6)
                    {
                        positions.RemoveAt(positions.Count - 1);
                        lookposs.RemoveAt(0);
                    }
                    tt = 0;
                    while (tt < .5f)
                    {
                        tt = tt + Time.deltaTime * 2f;
                        sr.gameObject.transform.localScale = new Vector3(tt, tt);
                        yield return null;
                    }
                    sr.gameObject.transform.localScale = new Vector3(.5f, .5f);
                }
                else
                {
                    collied = false;
                }
            }
            
            // Clearing canMove lets a waiting PathCheck go on.
            canMove = false;
        }
    }

    /// <summary>
    /// At freezeTurn 1 without refreezing, the undo puts back the frozen state 2 and does not move.
    /// Otherwise the newest position is dropped and the triangle returns to the one before, with
    /// both effects hidden.
    /// </summary>
    public void UndoPos()
    {
        if (positions.Count >= 1)
        {
            if (freezeTurn == 1)
            {
                if (!refreezing)
                {
                    freezeTurn = 2;
                    sr.sprite = sprites[freezeTurn];
                    GetComponent<BoxCollider>().center = new Vector3(0, 0, .5f);
                    Debug.Log("refreezed");
                    return;
                }
                else { refreezing = false; }
            }
            if (positions.Count >= 2)
            {
                positions.RemoveAt(0);
                tr.position = positions[0];
                // It faces the second-newest look point, then drops the newest, keeping lookposs
                // in step with positions.
                tr.rotation = Quaternion.LookRotation(Vector3.forward, lookposs[lookposs.Count - 2] - tr.position);
                lookposs.RemoveAt(lookposs.Count - 1);
                diaParts[0].SetActive(false);
                diaParts[1].SetActive(false);
            }
            
        }
    }

    public void TargetCheck()
    {
        StartCoroutine(PathCheck());
    }

    /// <summary>
    /// Waits while a move runs, then drops hidden targets, going back one index after each removal
    /// so none is skipped. With none left it clears dline and calls EnCont.
    /// </summary>
    IEnumerator PathCheck()
    {
        yield return new WaitForSeconds(.05f);
        while (canMove)
        {
            yield return new WaitForSeconds(.05f);
            yield return null;
        }
           for (int a = 0; a < targets.Count; a++)
        {
            if (!targets[a].activeSelf)
            {
                targets.RemoveAt(a);
                a--;
                if (positions.Count > 1)
                {
                    lookedf = true;
                }
            }
        }
        yield return new WaitForSeconds(.05f);

        if (targets.Count <= 0)
        { dline = false; gm.CanClickCont(); gm.EnCont(); }
        else { gm.CanClickCont(); }
    }

    /// <summary>
    /// With no targets the triangle stays put, but still records a history entry that repeats its
    /// last look point, so undo stays in step with the other triangles.
    /// </summary>
    void TargetChooser()
    {
        if (targets.Count > 0)
        {
            canMove = false;
            dest = targets[n].transform.position;
            FindPath(tr.position, dest);
        }
        else
        {
            Debug.Log("No target left");
            positions.Insert(0, tr.position);
            lookposs.Add(lookposs[lookposs.Count - 1]);
            if (positions.Count > 6)
            {
                positions.RemoveAt(positions.Count - 1);
                lookposs.RemoveAt(0);
            }
            dline = false;
            gm.EnemPathSw(false);
            gm.CanClickCont();
            gm.EnCont();
        }
    }

    
    /// <summary>
    /// Counts the other triangles overlapping this one.
    /// </summary>
    int SecEn;
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Waypoint")
        {
            other.GetComponent<WaypointNode>().OnEnColor();
        }

        if (other.gameObject.tag == "Player")
        {
            // Only the first overlap moves the sprite 0.1 to one side, chosen by the two
            // triangles' previous hexes (x, then y), or by their first look points when either has
            // not moved.
            if (SecEn == 0)
            {
                if (positions.Count > 1 && other.GetComponent<Pathfinding>().positions.Count > 1)
                {
                    if (other.GetComponent<Pathfinding>().positions[1].x > positions[1].x)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(-.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().positions[1].x < positions[1].x)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().positions[1].y > positions[1].y)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(-.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().positions[1].y < positions[1].y)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().lookposs[0].x < lookposs[0].x)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().lookposs[0].x > lookposs[0].x)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(-.1f, .01f, -2);
                    }
                }
                else
                {
                    if (other.GetComponent<Pathfinding>().lookposs[0].x < lookposs[0].x)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().lookposs[0].x > lookposs[0].x)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(-.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().lookposs[0].y > lookposs[0].y)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(.1f, .01f, -2);
                    }
                    else if (other.GetComponent<Pathfinding>().lookposs[0].y < lookposs[0].y)
                    {
                        sr.gameObject.transform.localPosition = new Vector3(-.1f, .01f, -2);
                    }
                }
            }
            SecEn++;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Waypoint")
        {
            other.GetComponent<WaypointNode>().OutEnColor();
        }

        if (other.gameObject.tag == "Player")
        {
            SecEn--;
            // When the last overlap ends, SrCenter slides the sprite back.
            if (SecEn <= 0)
            {
                StartCoroutine(SrCenter());
            }
        }
    }

    /// <summary>
    /// Steps 0.02 toward 0 each frame until within 0.01, then snaps: from 0.1 that takes five
    /// frames.
    /// </summary>
    IEnumerator SrCenter()
    {
        float val;
        if (sr.gameObject.transform.localPosition.x < 0) { val = .02f; }
        else { val = -.02f; }
        float srx = sr.gameObject.transform.localPosition.x;
        while (Mathf.Abs(srx) >= 0.01f)
        {
            srx = srx + val;
            sr.gameObject.transform.localPosition = new Vector3(srx, .01f, -2);
            yield return new WaitForSeconds(0);
        }
        sr.gameObject.transform.localPosition = new Vector3(0, .01f, -2);
    }

    /// <summary>
    /// Host's tap arrives here. When the manager allows freezing, a triangle that has a target, is
    /// not moving and is not frozen is frozen for two turns; when it does not, the camera shakes.
    /// </summary>
    void OnMouseUp()
    {
        if (gm.canFreeze)
        {
        if (dline && !canMove && !freezed)
        {
                freezed = true;
                freezeTurn = 2;
                gm.TurnAction(2);
                gm.NonFrzenemys.Add(this);
                sr.sprite = sprites[freezeTurn];
                GetComponent<BoxCollider>().center = new Vector3(0, 0, .5f);
            
        }
        }
        else { gm.CamShake(); }
    }

    /// <summary>
    /// The request is queued; the result arrives later through SetList.
    /// </summary>
    public void FindPath(Vector3 startPosition, Vector3 endPosition)
    {
        WaypointPathfinder.Instance.InsertInQueue(startPosition, endPosition, SetList);
    }

    /// <summary>
    /// A null path is ignored. Otherwise there are three cases: the pathfinder's deleteTar drops
    /// target n and restarts; while comparing, Changet weighs the path; once canMove is set, the
    /// manager is told the path is ready.
    /// </summary>
    void SetList(List<Vector3> path)
    {
        if (path == null)
        {
            return;
        }
        Path.Clear();
        Path = path;

        if (WaypointPathfinder.Instance.deleteTar)
        {
            deletin = true;
            ClearTarg();
        }else if (!canMove){ StartCoroutine(Changet());} else {gm.EnemPathSw(true);}
    }

    public void MoveOn()
    {
        if (dline && !freezed)
        {
        StartCoroutine(EndPath());
        }
    }

    /// <summary>
    /// A shorter path wins, then a lower cost, then a coin flip on a tie: path lengths 5 then 4
    /// make targnum 1. After the last target, the chosen one's path is asked for again.
    /// </summary>
    IEnumerator Changet()
    {
        yield return new WaitForSeconds(.01f);

        if (Path.Count < prev)
        {
            prev = Path.Count;
            targnum = n;
            curCost = WaypointPathfinder.Instance.currentCost;
        }
        else if (Path.Count == prev)
        {
            if (curCost > WaypointPathfinder.Instance.currentCost)
            {
                curCost = WaypointPathfinder.Instance.currentCost;
                targnum = n;
            }
            else if (curCost == WaypointPathfinder.Instance.currentCost)
            {
                rand = Random.value;
                if (rand > 0.5f)
                {
                    curCost = WaypointPathfinder.Instance.currentCost;
                    targnum = n;
                }
            }
        }

        if (targets.Count < 1)
        {
            Debug.Log("No Targ on this");
        }
        else if (n < targets.Count - 1)
        {
            n++;
            TargetChooser();
        }
        else
        {
            dest = targets[targnum].transform.position;
            canMove = true;
            dline = true;

            FindPath(tr.position, dest);
        }
        
    }
    /// <summary>
    /// Acts only after SetList set deletin, and clears it either way.
    /// </summary>
    public void ClearTarg()
    {
        if (deletin)
        {
            canMove = false;
            targets.RemoveAt(n);        //this square can't be reached: it stays for the others
            TargetInitialize();
        }
        deletin = false;
    }
}
