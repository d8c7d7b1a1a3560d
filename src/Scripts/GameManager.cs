/*
 * Runs one level's turn flow. Every player action is recorded as an integer code on the turnsActs
 * stack, enemies are sent one at a time through FindTarget and then moved together, and Undo rolls
 * actions back from the top of that stack. The fake-target, freeze, double-move and delete buttons
 * keep count fields (FaketarPwr, FreezePwr, DoublePwr, deletePwr). Their labels show a number only
 * from two upward, and the icon is grey 112 when usable, 159/160/160 while armed, and a
 * dark-mode-dependent colour once spent. Undo pops entries from the node and target lists that
 * TurnAction, FakeTar and other callers push, and some codes are undone together with the entry
 * below them through recursive Undo calls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public AdMngr Adm;      //<<Ad
    /// <summary>
    /// Enemy path controllers. EnemPathSw walks them in list order, and Undo rebuilds each one's
    /// targets list from targs.
    /// </summary>
    public List<Pathfinding> enemys;
    /// <summary>
    /// Input gate. It is cleared while enemies plan and move, and set again by CanClickCont,
    /// EnCheck, GameOver and the end of Undo; Undo does nothing while it is false.
    /// </summary>
    public bool canClick;       //click checker
    /// <summary>
    /// Armed flags: each is set when its button is pressed and cleared once the power is spent or
    /// by Undo. FreezeEnPwr and DeleteSqPwr refuse to arm again while their flag is already true.
    /// </summary>
    public bool canFake;        //faketar checker
    public bool canFreeze;
    /// <summary>
    /// Set by Undo when it restores a consumed fake target, and cleared 0.3 s after the last UndonF
    /// call.
    /// </summary>
    public bool undOnE;
    /// <summary>
    /// Set by GameOver. While true, the power buttons only shake the camera, and the next Undo
    /// takes the game-over branch first.
    /// </summary>
    public bool gameOverUndo;    //gameover undo checker
    public bool delSq;

    /// <summary>
    /// Read when undoing code 2: its last enemy gets UndoFreeze and is popped.
    /// </summary>
    public List<Pathfinding> NonFrzenemys;   //freezed enemies list
    /// <summary>
    /// Targets the enemies chase. Placed fakes are appended at the tail, and Undo copies this whole
    /// list into every enemy's targets.
    /// </summary>
    public List<GameObject> targs;          //targets list
    /// <summary>
    /// Pool of fake targets not yet placed. FakeTar always takes the last one, and Undo of code 4
    /// puts it back at the end.
    /// </summary>
    public List<GameObject> faketargs;        //fakes list
    /// <summary>
    /// Parallel stacks filled by TurnAction(5): the consumed fake object, and its distance from the
    /// end of targs, which Undo uses to reinsert it.
    /// </summary>
    public List<GameObject> faketargsDone;    //done fakes
    public List<int> ftarDones;
    /// <summary>
    /// Targets removed by TurnAction(8). Undo of code 8 takes two entries off this list.
    /// </summary>
    public List<GameObject> dias;
    
    /// <summary>
    /// Undo stack of action codes written by TurnAction. Undo always reads the last entry; for
    /// codes 3, 5, 7 and 10 it also goes on to undo the entry below.
    /// </summary>
    public List<int> turnsActs;         //list of latest undo actions
    
    /// <summary>
    /// One entry is popped per undone code 0 or 1: UndoNode for 0 and UndoDouble for 1.
    /// </summary>
    public List<WaypointNode> nodesBlckd;  //list of latest undo actions' blocked nodes
    /// <summary>
    /// Nodes holding placed fakes, in the same order as the fakes at the tail of targs.
    /// TurnAction(5) indexes both lists with one offset, so that alignment must hold.
    /// </summary>
    public List<WaypointNode> nodesFaked;
    public List<WaypointNode> nodesFakedDone;

    /// <summary>
    /// Popped when undoing code 3: the last enemy gets UndoFreeze.
    /// </summary>
    public List<Pathfinding> enemsFreezed;            //list of freezed enemies to return to scene
    /// <summary>
    /// Index in targs of each target moved to dias by TurnAction(8), so Undo can reinsert it at the
    /// same position.
    /// </summary>
    public List<int> sqNums;
    /// <summary>
    /// Starts as the size of the faketargs pool in Start.
    /// </summary>
    private int FaketarPwr;
    /// <summary>
    /// Enemy count cached in Start; EnemPathSw and CanClickCont compare their counters against it.
    /// </summary>
    private int EnemNum;
    /// <summary>
    /// Number of CanClickCont calls since clicking was last re-enabled.
    /// </summary>
    private int enCont;
    /// <summary>
    /// Index of the enemy currently asked to FindTarget in EnemPathSw.
    /// </summary>
    private int en;
    /// <summary>
    /// Last ExtraPwr choice, kept so UndoExtra reverts the same power.
    /// </summary>
    private int eu;

    public Button Ftarbutton;       //fakemove button
    public Button Freezebutton;     //freeze button
    public Button DoubleMbutton;    //DoubleMove button
    public Button Deletebutton;
    public Button Extrabutton;

    public int FreezePwr;
    public int DoublePwr;
    public int deletePwr;
    /// <summary>
    /// Passed to mc.NextLvl at level end; cleared again by UndoExtra.
    /// </summary>
    private bool usedExtra;

    public MainCam mc;      //camera shake script
    public Animation undoAnim;      //undo button color animation
    public bool darkMode;       //dark mode checker
    /// <summary>
    /// True after DoubleMPwr arms a double move and before its first move is taken.
    /// </summary>
    private bool doubleMove;
    /// <summary>
    /// Set by the game-over branch of Undo so that undoing a move reruns Undo for one more entry.
    /// </summary>
    private bool overCount;     //undo gameovercolor
    /// <summary>
    /// Set by GameOver; the next undo of code 5 recolours the last faked node and clears it.
    /// </summary>
    private bool overUndon;
    /// <summary>
    /// True between the first and second move of a double move; the second move clears it and
    /// pushes code 10.
    /// </summary>
    private bool secDouble;
    /// <summary>
    /// esfx collects an enemy-sound request across one EnemPathSw round; desfx stops EnSPlay from
    /// replaying until EnemPathSw resets it.
    /// </summary>
    private bool esfx;
    private bool desfx;

    /// <summary>
    /// Move count: raised by TurnAction(0), lowered on undo of codes 0 and 1, and passed to
    /// mc.NextLvl.
    /// </summary>
    private int turned;        //number or turn count

    public AudioSource EnSfx;
    private int ssfx;
    /// <summary>
    /// Stays null unless sfx is 0 and the background object exists, so LvlCont checks it before
    /// playing.
    /// </summary>
    private AudioSource CompSound;
    private AudioSource clickSound;     //>>game objs

    void Start()
    {
        // Dark mode is on only when the stored "Dark" value is exactly 1; any other value leaves
        // light colours.
        if (PlayerPrefs.GetInt("Dark") == 1)
        {
            darkMode = true;
            mc.CamCol(darkMode);
            mc.lvlText.GetComponent<Text>().color = new Color32(200, 200, 200, 255);
            for (int i = 0; i < targs.Count; i++)
            {
                targs[i].GetComponent<SpriteRenderer>().color = new Color32(75, 75, 75, 255);
            }
            if (Extrabutton != null)
            {
                Color32 colB = new Color32(68, 68, 68, 255);
                ColorBlock cbEx = Extrabutton.colors;
                cbEx.disabledColor = colB;
                Extrabutton.colors = cbEx;
            }
        }
        // Enemies and the pathfinder are coloured in either mode, so this runs after darkMode is
        // settled.
        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].StartColor(darkMode);
        }
        WaypointPathfinder.Instance.Started(darkMode);

        // EnemNum is taken once here; later changes to enemys do not update it.
        EnemNum = enemys.Count;
        FaketarPwr = faketargs.Count;
        // A count of 1 or 0 leaves the label empty, which matches how the other methods relabel
        // these buttons.
        if (FaketarPwr > 1)
        {
            Ftarbutton.GetComponentInChildren<Text>().text = FaketarPwr.ToString();
        }
        if (FreezePwr > 1)
        {
            Freezebutton.GetComponentInChildren<Text>().text = FreezePwr.ToString();
        }
        if (DoublePwr > 1)
        {
            DoubleMbutton.GetComponentInChildren<Text>().text = DoublePwr.ToString();
        }
        if (deletePwr > 1 && Deletebutton != null)
        {
            Deletebutton.GetComponentInChildren<Text>().text = deletePwr.ToString();
        }
        // The click sound comes from the undo button's object; the power methods reuse it.
        clickSound = undoAnim.GetComponent<AudioSource>();
        ssfx = PlayerPrefs.GetInt("sfx");
        // The completion sound is looked up only when sfx is 0 and the named object exists.
        if (ssfx == 0)
        {
            if (GameObject.Find("bgs(Clone)"))
            {
                GameObject SoundS = GameObject.Find("bgs(Clone)");
                CompSound = SoundS.GetComponent<AudioSource>();
            }
        }
    }

    /// <summary>
    /// Push order matters because Undo reads codes from the top. For example, a double move records
    /// 6 (DoubleMPwr), 0 (first move), 7, 0 (second move) and 10, and one Undo press unwinds all
    /// five through its recursive branches. Codes 3, 4 and 7 only record an entry here.
    /// </summary>
    public void TurnAction(int t)       //0:move, 1:enAct, 2:freeze, 3:feEnd, 4:fakeTar, 6:doubleM, 7:doubleMControl, 8:delSq; -=single direction=-
    {
        turnsActs.Add(t);
        // During a double move the first move only records 7 and keeps enemies still. The second
        // move records 10 to re-enable DoubleMbutton and then lets enemies act.
        if (t == 0)
        {
            if (doubleMove == false)
            {
                if (secDouble == true)
                {
                    secDouble = false;
                    TurnAction(10);
                }
                EnemPathF();
            }
            else
            {
                secDouble = true;
                doubleMove = false;
                TurnAction(7);
            }
            // Only code 0 counts toward turned; code 1 runs the same enemy logic without counting.
            turned++;
        }
        else if (t == 1)
        {
            if (doubleMove == false)
            {
                if (secDouble == true)
                {
                    secDouble = false;
                    TurnAction(10);
                }
                EnemPathF();
            }
            else
            {
                doubleMove = false;
                secDouble = true;
                TurnAction(7);
            }
        }
        else if (t == 2)
        {
            // The freeze has been spent, so disarm it and relabel: at 1 there is no number but the
            // icon stays usable grey, and at 0 it takes the spent colour.
            canFreeze = false;           
            FreezePwr--;
            if (FreezePwr <= 1)
            {
                Freezebutton.GetComponentInChildren<Text>().text = string.Empty;
                if(FreezePwr == 1)
                {
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                }
                else if (darkMode == true)
                {
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                }
                else
                {
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                }
            }
            else
            {
                Freezebutton.GetComponentInChildren<Text>().text = FreezePwr.ToString();
                Freezebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            }
            // Freezebutton had been made non-interactable by FreezeEnPwr; re-enable it now.
            Freezebutton.interactable = true;
            clickSound.pitch = 1.0f;
            clickSound.Play();
        }
        else if (t == 3)
        {

        }
        else if (t == 4)
        {

        }
        else if (t == 5)
        {
            // If a double move was armed just before this entry, move its 6 above the 5 so undo
            // meets it first. This needs at least one earlier entry on the stack.
            if (turnsActs[turnsActs.Count - 2] == 6)        
            {
                turnsActs.RemoveAt(turnsActs.Count - 2);
                turnsActs.Add(6);
            }
            // Each inactive target tagged "fake" has been consumed; move it and its node to the
            // done stacks.
            for (int i = 0; i < targs.Count; i++)                           
            {
                if (targs[i].activeSelf == false && targs[i].tag == "fake")
                {
                    faketargsDone.Add(targs[i]);
                    // fe is the distance from the end of targs. For example, with 5 targets and a
                    // consumed fake at index 3, fe is 2; with 2 faked nodes, nodesFaked[0] is its
                    // node.
                    int fe = targs.Count - i;
                    nodesFaked[nodesFaked.Count - fe].undon = true;
                    ftarDones.Add(fe);
                    targs.RemoveAt(i);
                    nodesFakedDone.Add(nodesFaked[nodesFaked.Count - fe]);
                    nodesFaked.RemoveAt(nodesFaked.Count - fe);
                    // Step back because RemoveAt shifted the next target into index i.
                    i--;
                }
            }
            // Targets changed, so every enemy rechecks its goals.
            EnemPathCheck();
        }
        else if (t == 6)
        {
            // The double move stays disabled until code 10 re-enables the button after the second
            // move.
            DoublePwr--;
            DoubleMbutton.interactable = false;
            if (DoublePwr <= 0)
            {
                DoubleMbutton.GetComponentInChildren<Text>().text = string.Empty;
            }
            else if (DoublePwr == 1)
            {
                DoubleMbutton.GetComponentInChildren<Text>().text = string.Empty;
            }
            else
            {
                DoubleMbutton.GetComponentInChildren<Text>().text = DoublePwr.ToString();

            }
        }   
        else if (t == 7)
        {

        }
        else if(t == 8)
        {
            // Disarm the delete power and record each inactive target with its index so Undo can
            // put it back in place.
            deletePwr--;
            delSq = false;
            for (int i = 0; i < targs.Count; i++)
            {
                if (targs[i].activeSelf == false)
                {
                    dias.Add(targs[i]);
                    sqNums.Add(i);
                    targs.RemoveAt(i);
                }
            }
            // Targets changed, so enemies recheck before the button is relabelled.
            EnemPathCheck();
            if (deletePwr <= 0)
            {
                Deletebutton.GetComponentInChildren<Text>().text = string.Empty;
                if (darkMode == true)
                {
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                }
                else
                {
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                }
            }
            else if (deletePwr == 1)
            {
                Deletebutton.GetComponentInChildren<Text>().text = string.Empty;
                Deletebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            }
            else
            {
                Deletebutton.GetComponentInChildren<Text>().text = deletePwr.ToString();
                Deletebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            }
            clickSound.pitch = 1.0f;
            clickSound.Play();
            Deletebutton.interactable = true;
        }
        else if (t == 10)
        {
            // After the second move of a double move, restore DoubleMbutton: usable grey if any
            // count remains, otherwise the spent colour for the current mode.
            if (DoublePwr >= 1)
            {
                DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            }
            else if (darkMode == true)
            {               
                DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);                
            }
            else
            {
               DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
            }
            DoubleMbutton.interactable = true;
        }
    }

    /// <summary>
    /// Undoes the newest entry in turnsActs. Branches that recurse set canClick back to true first,
    /// because the nested call is gated by it.
    /// </summary>
    public void Undo()
    {
        // An empty stack or a blocked click falls to the else branch, which only re-enables the
        // power buttons.
        if (turnsActs.Count > 0 && canClick == true)
        {
            if (gameOverUndo == false)
            {
                // tL is the index of the entry being undone; after it is removed, the new top is
                // at tL - 1.
                int tL = turnsActs.Count - 1;
                canClick = false;
                // Codes 0 and 1 both mark a move and pop one node from nodesBlckd.
                if (turnsActs[tL] <= 1)  //move
                {
                    if (turnsActs[tL] == 0)
                    {
                        nodesBlckd[nodesBlckd.Count - 1].UndoNode();
                    }
                    else
                    {
                        nodesBlckd[nodesBlckd.Count - 1].UndoDouble();
                    }
                    nodesBlckd.RemoveAt(nodesBlckd.Count - 1);
                    turned--;
                    turnsActs.RemoveAt(tL);
                    // Outside a double move, enemies get a fresh copy of targs, clear their paths
                    // and step back with UndoPos.
                    if (doubleMove == false)
                    {
                        for (int i = 0; i < enemys.Count; i++)
                        {
                            enemys[i].targets.Clear();
                            enemys[i].Path.Clear();
                            for (int j = 0; j < targs.Count; j++)
                            {
                                enemys[i].targets.Add(targs[j]);
                            }
                            enemys[i].UndoPos();
                        }
                        // After a game-over undo, a move undo continues with one more entry.
                        if (overCount == true)
                        {
                            overCount = false;
                            canClick = true;
                            Undo();
                            return;
                        }
                    }
                    else
                    {
                        // Inside a double move this was the first move, so keep unwinding down to
                        // the 6 that armed it.
                        canClick = true;
                        Undo();
                        return;
                    }
                    // If the entry below is 6 or 7, this move was the second move of a double, so
                    // continue unwinding.
                    if (tL >= 1)
                    {
                        if (turnsActs[turnsActs.Count - 1] == 6)
                        {
                            canClick = true;
                            Undo();
                            return;
                        }else if(turnsActs[turnsActs.Count - 1] == 7)
                        {
                            canClick = true;
                            Undo();
                            return;
                        }
                    }                    
                }
                else if (turnsActs[tL] == 2)
                {
                    // Give the freeze back and relabel, mirroring TurnAction(2) in reverse.
                    FreezePwr++;
                    turnsActs.RemoveAt(tL);
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                    if (FreezePwr <= 1)
                    {
                        Freezebutton.GetComponentInChildren<Text>().text = string.Empty;
                        if (FreezePwr == 0)
                        {
                            if (darkMode == true)
                            {
                                Freezebutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                            }
                            else
                            {
                                Freezebutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                            }
                        }
                    }
                    else
                    {
                        Freezebutton.GetComponentInChildren<Text>().text = FreezePwr.ToString();
                    }
                    // Unfreezes the last enemy recorded in NonFrzenemys.
                    NonFrzenemys[NonFrzenemys.Count - 1].UndoFreeze();
                    NonFrzenemys.RemoveAt(NonFrzenemys.Count - 1);
                }
                else if (turnsActs[tL] == 3)
                {
                    // Code 3 is always undone together with the entry below it.
                    turnsActs.RemoveAt(tL);
                    enemsFreezed[enemsFreezed.Count - 1].UndoFreeze();
                    enemsFreezed.RemoveAt(enemsFreezed.Count - 1);
                    canClick = true;
                    Undo();
                    return;
                }
                else if (turnsActs[tL] == 4)
                {
                    // Take the placed fake off the tail of targs, hide it and return it to the
                    // faketargs pool, and clear its node's state.
                    turnsActs.RemoveAt(tL);
                    canFake = false;
                    targs[targs.Count - 1].SetActive(false);
                    faketargs.Add(targs[targs.Count - 1]);
                    nodesFaked[nodesFaked.Count - 1].undon = false;
                    nodesFaked[nodesFaked.Count - 1].OutFakeColor();
                    nodesFaked.RemoveAt(nodesFaked.Count - 1);
                    targs.RemoveAt(targs.Count - 1);
                    FaketarPwr++;
                    if (FaketarPwr >= 2)
                    {
                        Ftarbutton.GetComponentInChildren<Text>().text = FaketarPwr.ToString();
                    }
                    Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                    // Enemies drop the removed fake by rebuilding their targets from targs.
                    if (doubleMove == false)
                    {
                        for (int i = 0; i < enemys.Count; i++)
                        {
                            enemys[i].targets.Clear();
                            enemys[i].Path.Clear();
                            for (int j = 0; j < targs.Count; j++)
                            {
                                enemys[i].targets.Add(targs[j]);
                            }
                        }
                    }
                    else
                    {
                        canClick = true;
                        Undo();
                        return;
                    }

                }
                else if(turnsActs[tL] == 5)
                {
                    // Reverses TurnAction(5): the node and fake go back to the positions saved
                    // through ftarDones.
                    turnsActs.RemoveAt(tL);
                    undOnE = true;
                    // Both lists shrank by one when the fake was consumed, so Count - fe + 1 is
                    // the old index. For example, nodesFaked had 2 items and fe 2, leaving 1, so 1
                    // - 2 + 1 = 0.
                    nodesFaked.Insert(nodesFaked.Count - ftarDones[ftarDones.Count - 1] + 1, nodesFakedDone[nodesFakedDone.Count - 1]);
                    nodesFaked[nodesFaked.Count - ftarDones[ftarDones.Count - 1]].undon = true;
                    // overUndon, set by GameOver, triggers a colour refresh on the last faked node
                    // once.
                    if (overUndon == true)
                    {
                        nodesFaked[nodesFaked.Count - 1].OnEnColor();
                        nodesFaked[nodesFaked.Count - 1].OutEnColor();
                        overUndon = false;
                    }
                    nodesFakedDone.RemoveAt(nodesFakedDone.Count - 1);
                    faketargsDone[faketargsDone.Count - 1].gameObject.SetActive(true);
                    targs.Insert(targs.Count - ftarDones[ftarDones.Count - 1] + 1, faketargsDone[faketargsDone.Count - 1]);
                    ftarDones.RemoveAt(ftarDones.Count - 1);
                    faketargsDone.RemoveAt(faketargsDone.Count - 1);
                    // Code 5 is always undone together with the entry below.
                    canClick = true;
                    Undo();
                    return;
                }
                else if (turnsActs[tL] == 6)
                {
                    // Returns the double move and disarms it.
                    turnsActs.RemoveAt(tL);
                    DoublePwr++;
                    if (DoublePwr >= 2)
                    {
                        DoubleMbutton.GetComponentInChildren<Text>().text = DoublePwr.ToString();
                    }
                    DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                    DoubleMbutton.interactable = true;
                    doubleMove = false;                   
                    // When the double move came from ExtraPwr, a 9 sits below it; undo that too.
                    if (tL >= 1)
                    {
                        if(turnsActs[turnsActs.Count - 1] == 9)
                        {
                            canClick = true;
                            Undo();
                            return;
                        }
                    }
                }
                else if (turnsActs[tL] == 7)
                {
                    // Re-enters the armed first-move state and continues to the move below.
                    turnsActs.RemoveAt(tL);
                    doubleMove = true;
                    secDouble = false;
                    canClick = true;
                    Undo();
                    return;
                }
                else if (turnsActs[tL] == 8)
                {
                    // Reverses TurnAction(8): restores the target at its saved index and rebuilds
                    // every enemy's targets.
                    turnsActs.RemoveAt(tL);
                    deletePwr++;
                    dias[dias.Count - 1].SetActive(true);
                    targs.Insert(sqNums[sqNums.Count - 1], dias[dias.Count - 1]);
                    for (int i = 0; i < enemys.Count; i++)
                    {
                        enemys[i].targets.Clear();
                        enemys[i].Path.Clear();
                        for (int j = 0; j < targs.Count; j++)
                        {
                            enemys[i].targets.Add(targs[j]);
                        }
                    }
                    // Two dias entries are used here. The last one was reactivated above, and the
                    // one before it has its parent WaypointNode's UndoDelete called.
                    sqNums.RemoveAt(sqNums.Count - 1);
                    dias.RemoveAt(dias.Count - 1);
                    dias[dias.Count - 1].GetComponentInParent<WaypointNode>().UndoDelete();
                    dias.RemoveAt(dias.Count - 1);
                    if (deletePwr >= 2)
                    {
                        Deletebutton.GetComponentInChildren<Text>().text = deletePwr.ToString();
                    }
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                }
                else if (turnsActs[tL] == 9)
                {
                    // UndoExtra runs 0.1 s later, after the button reset below has already run.
                    turnsActs.RemoveAt(tL);
                    Invoke(nameof(UndoExtra), .1f);
                }
                else if (turnsActs[tL] == 10)
                {
                    // Undoing code 10 returns to the state between the two moves, with
                    // DoubleMbutton locked and greyed.
                    turnsActs.RemoveAt(tL);
                    DoubleMbutton.interactable = false;
                    secDouble = true;
                    DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(159, 160, 160, 255);
                    canClick = true;
                    Undo();
                    return;
                }
                // Non-recursive branches end here: every power with a count left is disarmed and
                // re-enabled, then input is opened again.
                if (FaketarPwr >= 1)
                {
                    canFake = false;
                    Ftarbutton.interactable = true;
                    Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                }
                if (FreezePwr >= 1)
                {
                    canFreeze = false;
                    Freezebutton.interactable = true;
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                }
                if (deletePwr >= 1)
                {
                    delSq = false;
                    Deletebutton.interactable = true;
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                }
                canClick = true;
            }
            else
            {
                // Game-over undo: reactivate hidden non-fake targets and tell their nodes, reset
                // the undo button and camera, then undo normally.
                for (int i = 0; i < targs.Count; i++)
                {
                    if (targs[i].activeSelf == false)
                    {
                        if (targs[i].tag != "fake")
                        {
                            targs[i].SetActive(true);
                            targs[i].GetComponentInParent<WaypointNode>().OnDia();
                        }                      
                    }
                }
                undoAnim.Stop();
                undoAnim.gameObject.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
                mc.CamCol(darkMode);
                // overCount makes the following move undo run one more step; gameOverUndo is
                // cleared first so the nested call takes the normal branch.
                overCount = true;
                gameOverUndo = false;
                Undo();
            }
        }
        else
        {
            // Nothing to undo, or input is blocked: still disarm every power and re-enable its
            // button.
            canFake = false;
            Ftarbutton.interactable = true;
            Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            canFreeze = false;
            Freezebutton.interactable = true;
            Freezebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            if (Deletebutton != null)
            {
                delSq = false;
                Deletebutton.interactable = true;
                Deletebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            }
            Debug.Log("no move left");
        }
    }

    /// <summary>
    /// Starts a sequential enemy round. Only enemy 0 is asked here, and EnemPathSw advances to the
    /// others; an empty enemys list cannot start a round.
    /// </summary>
    public void EnemPathF()     //Start and Change in Square
    {
        canClick = false;
       enemys[0].FindTarget();
    }

    /// <summary>
    /// Called once per enemy after it finds a target. For example, with 3 enemies: enemy 0
    /// searches, then en = 1 asks enemy 1, en = 2 asks enemy 2, and en = 3 resets en and moves all
    /// three together.
    /// </summary>
    public void EnemPathSw(bool sef)
    {
        // Any call with sef true makes the enemy sound play once when the round moves.
        if(sef == true)
        {
            esfx = true;
        }
        if (enemys.Count >= 2)
        {
            en++;
            if (en >= EnemNum)
            {
                en = 0;
                for (int i = 0; i < enemys.Count; i++)
                {
                    enemys[i].MoveOn();                    
                }
                if (esfx == true)
                {
                    EnSfx.PlayDelayed(.4f);
                    esfx = false;
                }
            }
            else
            {
                enemys[en].FindTarget();
            }
        }
        else
        {
            enemys[0].MoveOn();
            if (esfx == true)
            {
                EnSfx.PlayDelayed(0.5f);
                esfx = false;
            } 
        }
        // Each call lets EnSPlay play again.
        desfx = false;
    }

    /// <summary>
    /// Plays the enemy sound at most once until the next EnemPathSw call.
    /// </summary>
    public void EnSPlay()       //<<enemy sfx
    {
        if (desfx == false)
        {
            EnSfx.PlayDelayed(.1f);
            desfx = true;
        }
    }

    /// <summary>
    /// Re-enables clicking on the EnemNum-th call and restarts the count.
    /// </summary>
    public void CanClickCont()      //click for Enemy movment checker
    {
        enCont++;
        if (EnemNum <= enCont)
        {
            canClick = true;
            enCont = 0;
            
        }
    }

	public void EnemPathCheck()
	{
        if (enemys.Count >= 1 )
        {
			for (int i = 0; i < enemys.Count; i++)
			{
				enemys[i].TargetCheck();
			}
		}
    }

    /// <summary>
    /// Places the last pooled fake on pos, appends it to targs and to every enemy's targets,
    /// records its node, then relabels and records code 4; enemies are not moved by this.
    /// </summary>
    public void FakeTar(WaypointNode pos)
    {
        int o = faketargs.Count - 1;
        faketargs[o].gameObject.transform.position = pos.position;
        faketargs[o].gameObject.SetActive(true);
        nodesFaked.Add(pos);
        targs.Add(faketargs[o]);
        for (int i = 0; i < enemys.Count; i++)
        {
            enemys[i].targets.Add(faketargs[o]);
        }
        canFake = false;
        faketargs.RemoveAt(o);
        FaketarPwr--;
        // At 1 the label is empty but the icon stays usable; at 0 it takes the spent colour for
        // the current mode.
        if (FaketarPwr <= 1)                                                            //change button over Pwr count
        {
            Ftarbutton.GetComponentInChildren<Text>().text = string.Empty;
            if (FaketarPwr == 1)
            {
                Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            }
            else if (darkMode == true)
            {
                Ftarbutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
            }
            else
            {
                Ftarbutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
            }
        }
        else
        {
            Ftarbutton.GetComponentInChildren<Text>().text = FaketarPwr.ToString();
            Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
        }
        Ftarbutton.interactable = true;
        TurnAction(4);
        clickSound.pitch = 1.0f;
        clickSound.Play();
    }

    /// <summary>
    /// Arms fake placement when any fake remains. FakeTar clears canFake again.
    /// </summary>
    public void FakeTarPwr()    //<<button setting
    {
        if(gameOverUndo == false)
        {
            if (FaketarPwr >= 1)
            {
                canFake = true;
                Ftarbutton.interactable = false;
                Ftarbutton.GetComponentInChildren<Image>().color = new Color32(159, 160, 160, 255);
            }
        }
        else
        {
            mc.DoShake();
        }
    }

    /// <summary>
    /// Ignored while a freeze is already armed; shakes the camera after game over.
    /// </summary>
    public void FreezeEnPwr()   //<<freeze button
    {
        if(canFreeze== false)
        {
            if(gameOverUndo == false)
            {
                if (FreezePwr >= 1)
                {
                    canFreeze = true;
                    Freezebutton.interactable = false;
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(159, 160, 160, 255);
                }
            }
            else
            {
                mc.DoShake();
            }
        }
    }

    /// <summary>
    /// Arms the delete power when any count remains; shakes the camera after game over.
    /// </summary>
    public void DeleteSqPwr()
    {
        if(delSq == false)
        {
            if(gameOverUndo == false)
            {
                if (deletePwr >= 1)
                {
                    delSq = true;
                    Deletebutton.interactable = false;
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(159, 160, 160, 255);
                }
            }
            else
            {
                mc.DoShake();
            }
        }       
    }

    /// <summary>
    /// Grants one more use of the chosen power and arms it at once. Any w other than 0, 1 or 2 is
    /// treated as delete.
    /// </summary>
    public void ExtraPwr(int w)  //<<extra button    0:doublemove, 1:freeze, 2:fakedTar, 3:delSq
    {
        if (w == 0)
        {
            // A non-interactable DoubleMbutton means a double move is in progress, so no extra
            // double is granted.
            if (!DoubleMbutton.interactable)
            {
                mc.DoShake();
                return;
            }
        }

        if (gameOverUndo == true)
        {
            mc.DoShake();
            return;
        }

        Debug.LogError("===>extraPwr start!");
        // Calls a static method on an Android Java class before granting the power.
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic("showKds", new object[] { "video", 4 });
        Extrabutton.interactable = false;
        // Code 9 goes under the entry that arming may push, so undoing a double armed here also
        // undoes this grant.
        TurnAction(9);
        usedExtra = true;
        eu = w;

        if (eu == 0)
        {
            DoublePwr = DoublePwr + 1;
            if (DoublePwr == 1) {
                DoubleMbutton.GetComponentInChildren<Text>().text = string.Empty;
                DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            } else {
                DoubleMbutton.GetComponentInChildren<Text>().text = DoublePwr.ToString();
            }
            DoubleMbutton.gameObject.SetActive(true);
            DoubleMPwr();
        }
        else if (eu == 1)
        {
            FreezePwr = FreezePwr + 1;
            if (FreezePwr == 1) {
                Freezebutton.GetComponentInChildren<Text>().text = string.Empty;
                Freezebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            } else {
                Freezebutton.GetComponentInChildren<Text>().text = FreezePwr.ToString();
            }
            Freezebutton.gameObject.SetActive(true);
            FreezeEnPwr();
        }
        else if (eu == 2)
        {
            // A new fake is cloned from the pool if one remains, otherwise from a used fake,
            // otherwise from the last target, and spawned at (0, -7, -1).
            if (FaketarPwr >= 1) {
                GameObject Nfaketar = Instantiate(faketargs[0], new Vector3(0.0f, -7.0f, -1.0f), Quaternion.identity);
                faketargs.Add(Nfaketar);
            } else if (faketargsDone.Count >= 1) {
                GameObject Nfaketar = Instantiate(faketargsDone[0], new Vector3(0.0f, -7.0f, -1.0f), Quaternion.identity);
                faketargs.Add(Nfaketar);
            } else {
                GameObject Nfaketar = Instantiate(targs[targs.Count - 1], new Vector3(0.0f, -7.0f, -1.0f), Quaternion.identity);
                faketargs.Add(Nfaketar);
            }
            FaketarPwr = FaketarPwr + 1;
            if (FaketarPwr == 1) {
                Ftarbutton.GetComponentInChildren<Text>().text = string.Empty;
                Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            } else {
                Ftarbutton.GetComponentInChildren<Text>().text = FaketarPwr.ToString();
            }
            Ftarbutton.gameObject.SetActive(true);
            FakeTarPwr();
        }
        else
        {
            deletePwr = deletePwr + 1;
            if (deletePwr == 1) {
                Deletebutton.GetComponentInChildren<Text>().text = string.Empty;
                Deletebutton.GetComponentInChildren<Image>().color = new Color32(112, 112, 112, 255);
            } else {
                Deletebutton.GetComponentInChildren<Text>().text = deletePwr.ToString();
            }
            Deletebutton.gameObject.SetActive(true);
            DeleteSqPwr();            
        }
    }

    /// <summary>
    /// Runs 0.1 s after Undo pops code 9 and takes back the power granted by the last ExtraPwr,
    /// choosing by eu.
    /// </summary>
    private void UndoExtra()
    {
        Extrabutton.interactable = true;
        usedExtra = false;
        if (eu == 0)
        {
            DoublePwr--;
            // If a double move is still armed or half done on the stack, keep DoubleMbutton
            // locked, and for 7 restore the between-moves flag.
            if(turnsActs.Count >= 1)
            {
                if (turnsActs[turnsActs.Count - 1] == 6)
                {
                    DoubleMbutton.interactable = false;
                }
                else if (turnsActs[turnsActs.Count - 1] == 7)
                {
                    DoubleMbutton.interactable = false;
                    secDouble = true;
                }
            }
            if (DoublePwr == 1) {
                DoubleMbutton.GetComponentInChildren<Text>().text = string.Empty;
            } else if(DoublePwr == 0) {
                DoubleMbutton.GetComponentInChildren<Text>().text = string.Empty;
                if (darkMode == true)
                {
                    DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                }
                else
                {
                    DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                }
            }else{
                DoubleMbutton.GetComponentInChildren<Text>().text = DoublePwr.ToString();
            }
        }
        else if (eu == 1)
        {
            FreezePwr--;
            if (FreezePwr == 1) {                
                Freezebutton.GetComponentInChildren<Text>().text = string.Empty;
            } else if (FreezePwr == 0) {
                Freezebutton.GetComponentInChildren<Text>().text = string.Empty;
                if (darkMode == true)
                {
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                }
                else
                {
                    Freezebutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                }
            } else {
                Freezebutton.GetComponentInChildren<Text>().text = FreezePwr.ToString();
            }
        }
        else if (eu == 2)
        {
            // Destroys the cloned fake added by ExtraPwr, which is the last in the pool.
            FaketarPwr--;
            Destroy(faketargs[faketargs.Count - 1]);
            faketargs.RemoveAt(faketargs.Count - 1);
            if (FaketarPwr == 1) {
                Ftarbutton.GetComponentInChildren<Text>().text = string.Empty;
            } else if (FaketarPwr == 0) {
                Ftarbutton.GetComponentInChildren<Text>().text = string.Empty;
                if (darkMode == true)
                {
                    Ftarbutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                }
                else
                {
                    Ftarbutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                }
            } else {
                Ftarbutton.GetComponentInChildren<Text>().text = FaketarPwr.ToString();
            }
        }
        else
        {
            deletePwr--;
            if (deletePwr == 1) {
                Deletebutton.GetComponentInChildren<Text>().text = string.Empty;
            } else if (deletePwr == 0) {
                Deletebutton.GetComponentInChildren<Text>().text = string.Empty;
                if (darkMode == true)
                {
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(68, 68, 68, 255);
                }
                else
                {
                    Deletebutton.GetComponentInChildren<Image>().color = new Color32(199, 200, 200, 255);
                }
            } else {
                Deletebutton.GetComponentInChildren<Text>().text = deletePwr.ToString();
            }
        }
    }

    /// <summary>
    /// Arms a double move and records code 6; ignored if one is already armed or none remain.
    /// </summary>
    public void DoubleMPwr()   //<<doubleMove button
    {
        if (gameOverUndo == false)
        {
            if (doubleMove == false)
            {
                if (DoublePwr >= 1)
                {
                    doubleMove = true;
                    TurnAction(6);
                    DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(159, 160, 160, 255);
                }
            }
        }
        else
        {
            mc.DoShake();
        }
    }

    /// <summary>
    /// Restarts a 0.2 s timer on each call, so EnCheck runs once, 0.2 s after the last call.
    /// </summary>
    public void EnCont()    //<<controls cam shake if hits enemy
    {
        CancelInvoke("EnCheck");
        Invoke("EnCheck", 0.2f);
    }

    /// <summary>
    /// Restarts a 0.3 s timer on each call; UndonFa clears undOnE once calls stop.
    /// </summary>
    public void UndonF()
    {
        CancelInvoke("UndonFa");
        Invoke("UndonFa", 0.3f);
    }

    private void UndonFa()
    {
        undOnE = false;
    }

    /// <summary>
    /// If any enemy has dline set, play continues; otherwise the level end is scheduled 0.4 s
    /// later.
    /// </summary>
    private void EnCheck()
    {
        for (int i = 0; i < enemys.Count; i++)
        {
            if (enemys[i].dline == true)
            {
                canClick = true;
                return;
            }          
        }
        CancelInvoke("LvlCont");
        Invoke("LvlCont", 0.4f);       
    }

    /// <summary>
    /// Plays the completion sound when one was found, reports usedExtra and turned to mc, and
    /// proceeds 2.3 s later.
    /// </summary>
    public void LvlCont()   // for continue to next lvl
    {
        if (CompSound != null)
        {
            CompSound.Play();
        }
        mc.NextLvl(usedExtra, turned);
        Invoke("ProceedNext", 2.3f);
    }

    public void ProceedNext() {
        // The level label with '.' replaced by '_' names the level in the Android calls.
        string lvlName = mc.lvlText.GetComponent<Text>().text.Replace('.', '_');
        Debug.LogError("===> ProceedNext:" + Adm.raInt + "|" + lvlName);
        // A stored level counter is incremented each time; when the count is a multiple of three
        // (3, 6, 9...), an extra Android call is made.
        int lvlCount = PlayerPrefs.GetInt("lvlcc");
        lvlCount++;
        if (lvlCount % 3 == 0)
        {
            PlayerPrefs.SetInt("lvlcc", 0);
            new AndroidJavaClass("com.selrobex.KdTool").CallStatic("showKds", new object[] { "video", 4 });
        }
        PlayerPrefs.SetInt("lvlcc", lvlCount);
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic("startLevel", new object[] { lvlName });
        if (Adm.raInt == 1)
        {
            mc.LoadingLvl();
            return;
        }
        mc.LoadingLvl();
        Debug.LogError("===> this.Adm.ShowInterstitial();");
    }

    /// <summary>
    /// Enters the game-over state: canClick is forced true so the next Undo press takes the
    /// game-over branch, and overUndon is set for the restore of code 5.
    /// </summary>
    public void GameOver()
    {
        string lvlName = mc.lvlText.GetComponent<Text>().text.Replace('.', '_');
        Debug.LogError("===> game over:" + lvlName);
        gameOverUndo = true;
        overUndon = true;
        canClick = true;
        undoAnim.Play();
        mc.DoSlientShake();
        undoAnim.gameObject.GetComponentInChildren<Image>().color = new Color32(185, 185, 185, 255);
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic("failLevel", new object[] { lvlName });
    }

    /// <summary>
    /// Public wrapper so other objects can trigger the camera shake.
    /// </summary>
    public void CamShake()
    {
        mc.DoShake();
    }

}
