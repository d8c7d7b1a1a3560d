/*
 * Runs a turn-based round. Every player step, enemy step and power-up is recorded as an integer
 * code in a capped history, and Undo pops those codes from the end to reverse them. Undo often
 * calls itself again so that linked entries, such as both halves of a double move or a pick-up
 * with the move that caused it, come off together. TurnAction is the one place where codes are
 * recorded. Code 0 is a scored move: it may grant bonus squares and then hands control to the
 * first enemy through EnemPathF. Collected squares pay for the fake-target (3) and double-move (2)
 * powers, while freeze and delete spend their own charge counters. New targets come from the
 * extras pool in EnemAdd on a turn schedule set by stage, and the end of a level runs through
 * chained Invoke calls and a fading menu coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameManEndless : MonoBehaviour {
    public AdMngr Adm;

    /// <summary>
    /// Number of scored turns between target spawns. CanClickCont spawns once turned reaches tcount
    /// + stage, and EnemAdd lowers it from 5 to 3 to 2 as turned grows.
    /// </summary>
    public int stage;
    /// <summary>
    /// Scored move count shown as the score. Only code 0 raises it; undoing a code 0 or 1 entry
    /// lowers it.
    /// </summary>
    public int turned;
    public int StartingSq;
    /// <summary>
    /// Gate for Undo. EnemPathF clears it while the enemy acts, and CanClickCont or GameOver set it
    /// again.
    /// </summary>
    public bool canClick;
    public bool canFake;
    public bool canFreeze;
    /// <summary>
    /// Set when undo restores a consumed fake target; UndonF and UndonFa clear it.
    /// </summary>
    public bool undOnE;
    /// <summary>
    /// True from GameOver until the next Undo. While it is set, powers only shake the camera and
    /// SavedSq ignores pick-ups.
    /// </summary>
    public bool gameOverUndo;
    public bool delSq;
    public List<PathfindingEndless> enemys;
    public List<PathfindingEndless> NonFrzenemys;
    public List<GameObject> targs;
    public List<GameObject> faketargs;
    public List<GameObject> faketargsDone;
    public List<GameObject> dias;
    /// <summary>
    /// Action history, newest last, capped at 30 entries. The values are the TurnAction cases, and
    /// Undo reverses them from the end.
    /// </summary>
    public List<int> turnsActs;
    /// <summary>
    /// Blocked nodes that Undo rewinds with UndoNode and CanClickCont ticks with Counter once per
    /// turn.
    /// </summary>
    public List<WaypointNode> nodesBlckd;
    /// <summary>
    /// Nodes holding an active fake target. FakeTarPwr arms only while this list is empty.
    /// </summary>
    public List<WaypointNode> nodesFaked;
    /// <summary>
    /// Nodes whose fake target was consumed, capped at six so undo of code 5 can restore the
    /// newest.
    /// </summary>
    public List<WaypointNode> nodesFakedDone;
    public List<PathfindingEndless> enemsFreezed;
    /// <summary>
    /// Indices in targs of squares removed by delete, popped by undo of code 8 to reinsert each
    /// square at its old position.
    /// </summary>
    public List<int> sqNums;
    /// <summary>
    /// Turn gaps between consecutive spawns, capped at 10. Undo of code 11 subtracts the last gap
    /// from tcount.
    /// </summary>
    public List<int> dif;
    /// <summary>
    /// Set when undo takes back a bonus, so the next bonus grants the same rb instead of rolling
    /// again.
    /// </summary>
    bool usedExtra;
    /// <summary>
    /// Exclusive upper bound of the random extras index in EnemAdd; 5 means one of the first five
    /// entries.
    /// </summary>
    int extRandom = 3;

    public Button Ftarbutton;
    public Button Freezebutton;
    public Button DoubleMbutton;
    public Button Deletebutton;
    public Button Extrabutton;
    public int FreezePwr;
    /// <summary>
    /// Armed by DoubleMPwr and cleared by the next move, which then skips the enemy turn.
    /// </summary>
    bool doubleMove;
    bool overUndon;
    /// <summary>
    /// Marks that the first of two moves is done; the second move records code 10 and clears it.
    /// </summary>
    bool secDouble;
    /// <summary>
    /// Set by undoing code 10, so the following undo of the first move leaves blocked nodes
    /// untouched.
    /// </summary>
    bool singleDouble;
    public int DoublePwr;
    public int deletePwr;
    public MainCam mc;
    public Animation undoAnim;
    public AudioSource EnSfx;
    /// <summary>
    /// esfx asks EnemPathSw for a delayed enemy sound; desfx lets EnSPlay sound only once between
    /// EnemPathSw calls.
    /// </summary>
    bool esfx, desfx;
    /// <summary>
    /// Set by PreSavedSq so the next successful spawn makes the first enemy call FindTarget once.
    /// </summary>
    bool nontarg;
    /// <summary>
    /// Count of undone spawns. While it is positive, EnemAdd reuses extras from the end of the list
    /// instead of picking at random.
    /// </summary>
    int undotarget;
    int FaketarPwr;
    /// <summary>
    /// Power chosen by the last ExtraPwr call, read by UndoExtra to know which one to take back.
    /// </summary>
    int eu;
    /// <summary>
    /// Value of turned at the last spawn.
    /// </summary>
    int tcount;
    public bool endls;
    int diaCount;
    public List<GameObject> extras;
    /// <summary>
    /// Undos available. Each scored move adds one, up to 3.
    /// </summary>
    int undoCount;
    /// <summary>
    /// Index each collected square had in targs, capped at 20, so undo of code 12 can put it back.
    /// </summary>
    public List<int> savedNum;
    /// <summary>
    /// Squares granted by the last bonus, kept so undo can remove the same amount.
    /// </summary>
    int rb;
    /// <summary>
    /// Minimum distance from the first enemy a new target must have in EnemAdd; lowered while no
    /// extra qualifies.
    /// </summary>
    float distanceRandom;
    public Text undoText;
    public Text scoreText;
    public Text diaText;
    public Animation diaAnim;
    public Text bottmText;
    public Slider bonusSli;
    public CanvasGroup GoMenu;
    public GameObject FFButton;
    int ssfx;
    AudioSource CompSound;
    AudioSource clickSound;
    public bool darkMode;

    // Use this for initialization
    void Start () {
        Debug.LogError("===>endless start!");
        // Calls a static method of an Android Java class through Unity's JNI bridge, passing a
        // string and the integer 2.
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic ("showKds", new object[]{ "interstitial", 2 });
        StartingSq = PlayerPrefs.GetInt ("StSq");
        // The square balance starts from the stored starting count.
        diaCount = StartingSq;

        // Dark mode comes from preference "Dark" being 1. It recolours the camera, level text,
        // first target and every extra.
        if (PlayerPrefs.GetInt ("Dark") == 1) {
            darkMode = true;
            mc.CamCol (darkMode);
            mc.lvlText.GetComponent<Text> ().color = new Color32 (200, 200, 200, 255);
            targs [0].GetComponent<SpriteRenderer> ().color = new Color32 (75, 75, 75, 255);

            for (int i = 0; i < extras.Count; i++) {
                extras [i].GetComponent<SpriteRenderer> ().color = new Color32 (75, 75, 75, 255);
            } 

            // Tints for square-funded buttons: 2 or more squares show double move as ready, and 3
            // or more also show fake target as ready. With fewer squares, dark mode dims both,
            // while light mode keeps their scene colour.
            if (diaCount > 1) {
                DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                if (diaCount > 2) {
                    Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                }
            } else {
                DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(78,78,78,255);
                Ftarbutton.GetComponentInChildren<Image>().color = new Color32(78,78,78,255);
            }

        } else {
            if(diaCount>1){
                DoubleMbutton.GetComponentInChildren<Image>().color = new Color32(112,112,112,255);
                if(diaCount>2){
                    Ftarbutton.GetComponentInChildren<Image>().color = new Color32(112,112,112,255);
                }
            }
        }

        distanceRandom = 5;

        // Enemies and the pathfinder receive the mode so they can pick matching colours.
        for (int i = 0; i < enemys.Count; i++) {
            enemys [i].StartColor (darkMode);
        }
        if (darkMode) {
            WaypointPathfinder.Instance.Started (true);
        } else {
            WaypointPathfinder.Instance.Started (false);
        }

        // The click sound is the AudioSource on the undo animation's object.
        clickSound = undoAnim.GetComponent<AudioSource> ();


        diaText.text = diaCount.ToString ();
        // A completion sound is found only when preference "sfx" is 0 and an object named
        // "bgs(Clone)" exists. Otherwise CompSound stays null and LvlCont skips it.
        ssfx = PlayerPrefs.GetInt ("sfx");
        if (ssfx == 0 && GameObject.Find("bgs(Clone)")) {

            GameObject SoundS = GameObject.Find ("bgs(Clone)");

            CompSound = SoundS.GetComponent<AudioSource> ();
        }
    }

    /// <summary>
    /// Records action code t and applies its side effects. Some cases record further codes by
    /// calling themselves, so one call can append several entries; for example, the first move of a
    /// double move appends 0 and then 7.
    /// </summary>
    public void TurnAction(int t) {
       
        turnsActs.Add(t);
        // Only the last 30 entries are kept, so undo can never reach further back than that.
        if (turnsActs.Count > 30) {
            turnsActs.RemoveAt (0);
        }
     

        // Code 0: a scored move.
        if (t == 0) {
            turned++;
            scoreText.text = turned.ToString();

            // Bonus every 20 moves. The slider counts up, and on the 20th move it exceeds 19,
            // resets to 0 and adds rb squares. rb comes from Random.Range(1, 4), so it is 1 to 3.
            // After an undone bonus, usedExtra makes the same rb be granted again.
            bonusSli.value = bonusSli.value+1;
            if (bonusSli.value > 19) {
                bonusSli.value = 0;
                if (!usedExtra) {
                    rb = Random.Range (1, 4);
                } else {
                    usedExtra = false;
                }
                diaCount = diaCount + rb;
                diaText.text = diaCount.ToString();
                diaAnim.Play ();
                if (diaCount > 1) {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                    if (diaCount > 2) {
                        Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                    }
                } 
            }
            // With no double move armed, a pending secDouble first records code 10, then the enemy
            // moves. With one armed, code 7 is recorded and the enemy does not move, so the player
            // moves again. Trace: DoubleMPwr records 6, the first move adds 0 and 7, and the
            // second move adds 0 and 10 before the enemy runs.
            if (!doubleMove) {
                if (secDouble) {
                    secDouble = false;
                    TurnAction (10);
                }
                EnemPathF ();
            } else {
                secDouble = true;
                doubleMove = false;
                TurnAction(7);
            }
            // Each scored move refills one undo, up to 3.
            undoCount++;
            if (undoCount > 3) {
                undoCount = 3;
            }
            undoText.text = undoCount.ToString ();


        } else if (t == 1) {
          

            // Code 1 passes the turn the same way as code 0, without score, bonus or undo refill.
            if (!doubleMove) {
                if (secDouble) {
                    secDouble = false;
                    TurnAction (10);
                }
                EnemPathF ();
            } else {
                doubleMove = false;
                secDouble = true;
                TurnAction (7);
            }
        } else if (t == 2) {
           
        
            // Code 2: a freeze was used. One charge is consumed and the frozen-enemy history is
            // trimmed to its newest entries. The count text appears only for 2 or more charges;
            // the tint is ready at 1 and unavailable at 0. The button, locked while armed, is
            // re-enabled.
            canFreeze = false;
            FreezePwr--;
            if (NonFrzenemys.Count > 6) {
                NonFrzenemys.RemoveAt (0);
            }
            if (FreezePwr <= 1) {
                Freezebutton.GetComponentInChildren<Text> ().text = string.Empty;
                if (FreezePwr == 1) {
                    Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                } else {
                    Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                }
            } else {
                    Freezebutton.GetComponentInChildren<Text> ().text = FreezePwr.ToString ();
                Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            }
            Freezebutton.interactable = true;
            clickSound.pitch = 1;
            clickSound.Play ();
        } else if (t == 3) {
                // Code 3 only trims the list of frozen enemies kept for undo.
                if (enemsFreezed.Count > 6) {
                    enemsFreezed.RemoveAt (0);
                }

        } else if (t == 4) {
          
            
        
        } else if (t == 5) {
    
            // Code 5: a fake target was consumed. If the entry before the new 5 is 6, the 6 is
            // moved to the end, so [..., 6, 5] becomes [..., 5, 6] and undo meets the 6 first.
            if (turnsActs [turnsActs.Count - 2] == 6) {
                turnsActs.RemoveAt (turnsActs.Count - 2);
                turnsActs.Add (6);
            }
            // Each inactive fake target moves to the done list. Beyond six, the oldest returns to
            // the faketargs pool. The node lists shift the same way, the oldest active fake node
            // becoming done.
            for (int i = 0; i < targs.Count; i++) {
                if (!targs [i].activeSelf && targs [i].tag == "fake") {
                    faketargsDone.Add (targs [i]);
                    if (faketargsDone.Count > 6) {
                        faketargs.Add (faketargsDone [0]);
                        faketargsDone.RemoveAt (0);
                    }
                    nodesFaked [nodesFaked.Count - 1].undon = true;
                    targs.RemoveAt (i);
                    nodesFakedDone.Add (nodesFaked [0]);
                    nodesFaked.RemoveAt (0);
                    if (nodesFakedDone.Count > 6) {
                        nodesFakedDone.RemoveAt (0);
                    }
                }
            }
            // Consuming a fake target ends the turn: blocked nodes tick and the spawn check runs.
            CanClickCont ();
        } else if (t == 6) {
            // Code 6: double move armed; the button stays locked until code 10.
            DoubleMbutton.interactable = false;
    
        } else if (t == 7) {
            
        } else if (t == 8) {
            // Code 8: delete applied. Inactive targets move into dias, with their index saved in
            // sqNums for undo, and the enemies then re-check their targets.
            deletePwr--;
            delSq = false;
            for (int i = 0; i < targs.Count; i++) {
                if (!targs [i].activeSelf ) {
                    dias.Add (targs [i]);
                    sqNums.Add (i);
                    targs.RemoveAt (i);
                }
            }
            EnemPathCheck ();
            // Same charge display as freeze: no count text at 0 or 1, the number at 2 or more.
            if (deletePwr <= 0) {
                Deletebutton.GetComponentInChildren<Text> ().text = string.Empty;
                Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
            } else if(deletePwr == 1){
                Deletebutton.GetComponentInChildren<Text> ().text = string.Empty;
                Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            } else {
                Deletebutton.GetComponentInChildren<Text> ().text = deletePwr.ToString ();
                Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            }
            clickSound.pitch = 1;
            clickSound.Play ();
            Deletebutton.interactable = true;
        } else if (t == 10) {
            // Code 10: the double move is finished. Buttons are tinted from the square balance and
            // the double button is reopened.
            if (diaCount < 3) {
                if (darkMode) {
                    Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                } else {
                    Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                }
                if (diaCount < 2) {
                    if (darkMode) {
                        DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                    } else {
                        DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                    }
                } else {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                }
            } else {
                DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            }
            DoubleMbutton.interactable = true;
        }
    }

    /// <summary>
    /// Reverses the newest history entry. It needs a non-empty history and canClick set. Branches
    /// that set canClick and call Undo again pop the next entry too. Codes 3, 5, 7, 10, 11 and 12
    /// always continue, 4 continues while a double move is armed, 6 continues onto a 9, and a move
    /// continues onto a 6 or 7, or while a double move is armed.
    /// </summary>
    public void Undo() {
        if (turnsActs.Count > 0 && canClick) {
            if (!gameOverUndo) {
                if (undoCount > 0) {
                    int num = turnsActs.Count - 1;
                    canClick = false;
                    // Codes 0 and 1: player moves.
                    if (turnsActs [num] <= 1) {
                        if (turnsActs [num] == 0 ) {
                            // Ordinary move: every blocked node rewinds one step. Those not
                            // doubleCounter with ucount 1 are also dropped, and i-- keeps the loop
                            // on the element that slid into index i.
                            if (!doubleMove) {
                                for (int i = 0; i < nodesBlckd.Count; i++) {
                                    if (!nodesBlckd [i].doubleCounter && nodesBlckd [i].ucount == 1) {
                                        nodesBlckd [i].UndoNode ();
                                        nodesBlckd.RemoveAt (i);
                                        i--;
                                    } else {
                                        nodesBlckd [i].UndoNode ();
                                    }
                                }
                            } else {
                                // First move of a double: only the newest blocked node rewinds,
                                // ticking Counter first when it has postDoubleCounter. When
                                // singleDouble was set by undoing code 10, this step is skipped
                                // and the flag cleared.
                                if (!singleDouble) {
                                    if (!nodesBlckd [nodesBlckd.Count - 1].doubleCounter && nodesBlckd [nodesBlckd.Count - 1].ucount <= 1) {
                                        nodesBlckd [nodesBlckd.Count - 1].UndoNode ();
                                        nodesBlckd.RemoveAt (nodesBlckd.Count - 1);
                                    } else {
                                        if (nodesBlckd [nodesBlckd.Count - 1].postDoubleCounter) {
                                            nodesBlckd [nodesBlckd.Count - 1].Counter ();
                                        }
                                        nodesBlckd [nodesBlckd.Count - 1].UndoNode ();
                                    }
                                } else {
                                    singleDouble = false;
                                }
                            }
                        } else {
                            for (int i = 0; i < nodesBlckd.Count; i++) {
                                if (!nodesBlckd [i].doubleCounter && nodesBlckd [i].ucount == 1) {
                                    nodesBlckd [i].UndoNode ();
                                    nodesBlckd.RemoveAt (i);
                                    i--;
                                } else {
                                    nodesBlckd [i].UndoNode ();
                                }
                            }
                        }

                        // Both move codes take back one undo and one turn. A slider at 0 counts as
                        // a bonus just paid: it is set to 29, the rb squares are removed, and
                        // usedExtra makes the next bonus grant the same rb.
                        undoCount--;
                        undoText.text = undoCount.ToString ();
                        turned--;
                        scoreText.text = turned.ToString ();
                        if (bonusSli.value == 0) {
                            bonusSli.value = 29;
                            diaCount = diaCount - rb;                           
                            diaText.text = diaCount.ToString ();
                            usedExtra = true;

                        } else {
                            bonusSli.value = bonusSli.value-1;
                        }
                        // Buttons are dimmed again when the balance drops below 3 or 2 squares.
                        if (diaCount < 3) {
                            if (darkMode) {
                                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                            } else {
                                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                            }
                            if (diaCount < 2) {
                                if (darkMode) {
                                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                                } else {
                                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                                }
                            }
                        }

                        // The entry is removed before any recursion, so the next call sees the one
                        // before it.
                        turnsActs.RemoveAt (num);

                        // With no double move armed, each enemy's target list is rebuilt from
                        // targs and its position rewound by UndoPos. With one armed, undo
                        // continues straight into the previous entry.
                        if (!doubleMove) {
                            for (int i = 0; i < enemys.Count; i++) {
                                enemys [i].targets.Clear ();
                                enemys [i].Path.Clear ();
                                for (int j = 0; j < targs.Count; j++) {
                                    enemys [i].targets.Add (targs [j]);
                                }
                                enemys [i].UndoPos ();
                            }
                        } else {
                            
                            canClick = true;
                            Undo();
                            return;
                        }
                         
                        // If the entry now last is a double-move marker (6 or 7), it is undone as
                        // well.
                        if (num >= 1) {
                            if (turnsActs [turnsActs.Count - 1] == 6) {
                              
                                canClick = true;
                                Undo ();
                                return;
                            } else if (turnsActs [turnsActs.Count - 1] == 7) {
                                canClick = true;
                                Undo ();
                                return;
                            }    
                        }
                    } else if (turnsActs [num] == 2) {
                        // Code 2: refunds one freeze charge and unfreezes the newest enemy in
                        // NonFrzenemys.
                        FreezePwr++;
                        turnsActs.RemoveAt (num);
                        Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                        if (FreezePwr <= 1) {
                            Freezebutton.GetComponentInChildren<Text> ().text = string.Empty;
                            if(FreezePwr == 0){
                                Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                            }
                        } else {
                            Freezebutton.GetComponentInChildren<Text> ().text = FreezePwr.ToString ();
                        }
                      
                        NonFrzenemys [NonFrzenemys.Count - 1].UndoFreeze ();
                        NonFrzenemys.RemoveAt (NonFrzenemys.Count - 1);
                    } else if (turnsActs [num] == 3) {
                        // Code 3: unfreezes the newest enemy in enemsFreezed, then continues into
                        // the entry before it.
                        turnsActs.RemoveAt (num);
                        enemsFreezed [enemsFreezed.Count - 1].UndoFreeze ();
                        enemsFreezed.RemoveAt (enemsFreezed.Count - 1);

                        canClick = true;
                        Undo();
                        return;
                    } else if (turnsActs [num] == 4) {
                        // Code 4: fake target placement. Fake targets in targs are deactivated and
                        // returned to the pool, the node's fake state is reset, the 3 squares are
                        // refunded and enemy targets are rebuilt.
                        turnsActs.RemoveAt (num);
                        canFake = false;
                        for (int i = 0; i < targs.Count; i++) {
                            if (targs [i].tag == "fake") {
                                targs [i].SetActive (false);
                                faketargs.Add (targs [i]);
                                targs.RemoveAt (i);
                            }
                        }
                        nodesFaked [nodesFaked.Count - 1].undon = false;
                        nodesFaked [nodesFaked.Count - 1].OutFakeColor ();
                        nodesFaked.RemoveAt (nodesFaked.Count - 1);
                        diaCount = diaCount + 3;
                        diaText.text = diaCount.ToString ();

              
                        Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                        DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                        for (int i = 0; i < enemys.Count; i++) {
                            enemys [i].targets.Clear ();
                            enemys [i].Path.Clear ();
                            for (int j = 0; j < targs.Count; j++) {
                                enemys [i].targets.Add (targs [j]);
                            }
                        }
                        if (doubleMove) {
                        
                            canClick = true;
                            Undo();
                            return;
                        }
                    } else if (turnsActs [num] == 5) {
                        // Code 5: moves the newest done fake node back into nodesFaked and
                        // reactivates its target, then continues so the move that consumed it is
                        // undone too. After GameOver, overUndon makes the node run its enemy
                        // colour on and off once.
                        turnsActs.RemoveAt (num);
                        undOnE = true;
                      
                        nodesFaked.Add (nodesFakedDone [nodesFakedDone.Count - 1]);
                        nodesFaked [0].undon = true;
                        if (overUndon) {
                            nodesFaked [0].OnEnColor (); 
                            nodesFaked [0].OutEnColor ();
                            overUndon = false;
                        }
                        nodesFakedDone.RemoveAt (nodesFakedDone.Count - 1);
                        faketargsDone [faketargsDone.Count - 1].gameObject.SetActive (true);
                        targs.Add (faketargsDone [faketargsDone.Count - 1]);
                        faketargsDone.RemoveAt (faketargsDone.Count - 1);
                        canClick = true;
                        Undo();
                        return;
                      
                    } else if (turnsActs [num] == 6) {
                        // Code 6: refunds 2 squares and disarms the double move. If it was
                        // preceded by 9, undo goes on, because ExtraPwr with w 0 records 9 before
                        // DoubleMPwr records 6.
                        turnsActs.RemoveAt (num);
                        DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                        DoubleMbutton.interactable = true;
                        doubleMove = false;
                        diaCount = diaCount + 2;
                        diaText.text = diaCount.ToString ();
                        if (diaCount > 2) {
                            Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                        }
                        if (num >= 1 && turnsActs [turnsActs.Count - 1] == 9) {
                            canClick = true;
                            Undo ();
                            return;
                        }
                    } else if (turnsActs [num] == 7) {
                        // Code 7: re-arms doubleMove, so the preceding move is undone through the
                        // double-move branch, which then continues into code 6.
                        turnsActs.RemoveAt (num);
                        doubleMove = true;
                        canClick = true;
                        secDouble = false;
                        Undo ();
                        return;
                    } else if (turnsActs [num] == 8) {
                        // Code 8: refunds a delete charge and reactivates the newest removed
                        // square at its saved index, then rebuilds enemy targets. It then pops a
                        // second dias entry and calls UndoDelete on that entry's parent node.
                        turnsActs.RemoveAt (num);
                        deletePwr++;
                        dias [dias.Count - 1].SetActive (true);
                        targs.Insert (sqNums [sqNums.Count - 1], dias [dias.Count - 1]);
                        for (int i = 0; i < enemys.Count; i++) {
                            enemys [i].targets.Clear ();
                            enemys [i].Path.Clear ();
                            for (int j = 0; j < targs.Count; j++) {
                                enemys [i].targets.Add (targs [j]);
                            }
                        }
                        
                        sqNums.RemoveAt (sqNums.Count - 1);
                        dias.RemoveAt (dias.Count - 1);
                        dias [dias.Count - 1].GetComponentInParent<WaypointNode> ().UndoDelete ();
                        dias.RemoveAt (dias.Count - 1);
                        if (deletePwr >= 2) {
                            Deletebutton.GetComponentInChildren<Text> ().text = deletePwr.ToString ();
                        }
                        Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);

                       
                    } else if (turnsActs [num] == 9) {
                        // Code 9: takes back the power granted by ExtraPwr, chosen by eu.
                        turnsActs.RemoveAt (num);
                     
                        UndoExtra ();
                   
                    } else if (turnsActs [num] == 10) {
                        // Code 10: returns to the state between the two moves. The double button
                        // is locked, and secDouble and singleDouble are set before continuing into
                        // the second move's entry.
                        turnsActs.RemoveAt (num);       
                        DoubleMbutton.interactable = false;
                        secDouble = true;
                        singleDouble = true;
                        DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (137,136,135,255);
                        canClick = true;
                        Undo ();
                        return;
                    } else if (turnsActs [num] == 11) {
                        // Code 11: a spawn. EnemAdd inserts at the front, so the new target is at
                        // index 0, or at index 1 when a fake sits first. It is removed from
                        // enemys[0] and targs and deactivated. undotarget makes the next spawn
                        // reuse the same extra, and tcount rolls back by the last recorded gap.
                        turnsActs.RemoveAt (num);
                        if (targs [0].tag == "fake") {
                            enemys [0].targets.RemoveAt (1);
                            targs [1].SetActive (false);
                            targs.RemoveAt (1);
                        } else {
                            enemys [0].targets.RemoveAt (0);
                            targs [0].SetActive (false);
                            targs.RemoveAt (0);
                        }
                        undotarget++;
                        canClick = true;
                        tcount = tcount - dif [dif.Count - 1];
                        dif.RemoveAt (dif.Count - 1);
                        Undo ();
                        return;
                    } else if (turnsActs [num] == 12) {
                        // Code 12: a pick-up. The square is reinserted at its saved index.
                        // Example: targs [A, B, C] with B and C collected saved indices 1 and 1,
                        // leaving [A]. Undo inserts C at 1 and then B at 1, giving [A, B, C]
                        // again.
                        turnsActs.RemoveAt (num);
                        targs.Insert (savedNum [savedNum.Count - 1], dias [dias.Count - 1]);
                        enemys [0].targets.Insert  (savedNum [savedNum.Count - 1], dias [dias.Count - 1]);
                        dias [dias.Count - 1].SetActive (true);
                      
                        dias.RemoveAt (dias.Count - 1);
                        diaCount--;
                        diaText.text = diaCount.ToString ();
                        if (diaCount < 3) {
                            if (darkMode) {
                                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                            } else {
                                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                            }
                            if (diaCount < 2) {
                                if (darkMode) {
                                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                                } else {
                                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                                }
                            }
                        }
                        savedNum.RemoveAt (savedNum.Count - 1);
                        canClick = true;
                        Undo ();
                        return;
                    }



                } else {
                    // Out of undos: a trailing 6 or 7 still grants one undo so a pending double
                    // move can be taken back. Otherwise a message shows for 3 seconds, restarting
                    // the timer if one is running.
                    if (turnsActs [turnsActs.Count - 1] == 6) {
                        undoCount = 1;
                        canClick = true;
                        Undo ();
                        return;
                    } else if (turnsActs [turnsActs.Count - 1] == 7) {
                        undoCount = 1;
                        canClick = true;
                        Undo ();
                        return;
                    }
                    bottmText.text = "no undos left";
                    CancelInvoke ("ClearBotTxt");
                    Invoke ("ClearBotTxt", 3);
                    mc.DoShake ();
                }
                // Undoing also leaves fake-target placement mode if it was armed.
                if (canFake) {
                    canFake = false;
                    Ftarbutton.interactable = true;
                    Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                }
                canClick = true;

            } else {
         
                // Leaving game over: collected non-fake targets are reactivated and their parent
                // node told through OnDia, the game-over UI is cleared, and an ordinary undo
                // follows. GameOver set canClick, so the recursive call passes the gate.
                for (int i = 0; i < targs.Count; i++) {
                    if (!targs [i].activeSelf) {
                        if (targs [i].tag == "fake") {
                            continue;
                        } 
                        targs [i].SetActive (true);
                        targs [i].GetComponentInParent<WaypointNode> ().OnDia ();
                    }
                }
                undoAnim.Stop ();
                ClearBotTxt();
                FFButton.SetActive (false);
                mc.CamCol (darkMode);
                gameOverUndo = false;
                Undo ();
            }
        } else {
            Debug.Log ("no move left");
        }
    }

    /// <summary>
    /// Blocks input and asks only the first enemy to choose a target; CanClickCont reopens input
    /// later.
    /// </summary>
    public void EnemPathF() {
        canClick = false;

        enemys [0].FindTarget();
    }

    /// <summary>
    /// With sef, the enemy sound plays 0.4 s after MoveOn. desfx is reset so EnSPlay may sound once
    /// more.
    /// </summary>
    public void EnemPathSw(bool sef) {
        if (sef) {
            esfx = true;
        } 
        enemys [0].MoveOn ();
        if (esfx) {
            EnSfx.PlayDelayed (0.4f);
            esfx = false;
        }
        desfx = false;
    }
    /// <summary>
    /// Plays the enemy sound 0.1 s later, at most once between EnemPathSw calls.
    /// </summary>
    public void EnSPlay() {
        if (!desfx) {
            EnSfx.PlayDelayed (0.1f);
            desfx = true;
        }
    }

    /// <summary>
    /// noTarg asks EnemAdd to call FindTarget after the next spawn. Collection runs 0.2 s later in
    /// SavedSq.
    /// </summary>
    public void PreSavedSq(bool noTarg) {
        if (noTarg) {
            nontarg = true;
        }
        Invoke ("SavedSq", 0.2f);
    }
    /// <summary>
    /// Collects every inactive target as a square; nothing is collected during game over.
    /// </summary>
    void SavedSq() {
        for (int i = 0; i < targs.Count; i++) {
           
            if (!targs [i].activeSelf&&!gameOverUndo) {

                // dias and savedNum hold at most 20 entries. The index is taken after earlier
                // removals, so reinserting in reverse order restores the list; i-- is needed
                // because RemoveAt shifts later items down.
                dias.Add (targs [i]);
                if (dias.Count > 20) {
                    dias.RemoveAt (0);
                }
                diaCount++;
                diaText.text = diaCount.ToString ();
                    diaAnim.Play ();
                if (diaCount > 1) {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                    if (diaCount > 2) {
                        Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
                    }
                }
                savedNum.Add (i);
                if (savedNum.Count > 20) {
                    savedNum.RemoveAt (0);
                }
                targs.RemoveAt (i);
                i--;
                TurnAction (12);
            }
        }
        // When every target is collected, the gap since the last spawn is recorded and a new
        // target spawns at once.
        if (targs.Count <= 0) {
            dif.Add (turned - tcount);
            if (dif.Count > 10) {
                dif.RemoveAt (0);
            }
            tcount = turned;

            EnemAdd ();
        }
    }

    /// <summary>
    /// Reopens input and ticks blocked nodes. Below count 4 every node ticks. From 4 on, non-double
    /// nodes that read 9 before ticking are removed, while double nodes keep ticking.
    /// </summary>
    public void CanClickCont() {
        canClick = true;
        for (int i = 0; i < nodesBlckd.Count; i++) {
            int count = nodesBlckd [i].ucount;
            if (count < 4) {
                nodesBlckd [i].Counter ();
            } else if (!nodesBlckd [i].doubleCounter) {
                nodesBlckd [i].Counter ();
                if (count == 9) {
                    nodesBlckd.RemoveAt (i);
                    i--;
                }

            } else {
                nodesBlckd [i].Counter ();
            }

        }
        // Timed spawn. Example: stage 3 and tcount 10 spawn when turned reaches 13, recording a
        // gap of 3.
        if (turned >= tcount + stage) {
            dif.Add (stage);
            if (dif.Count > 10) {
                dif.RemoveAt (0);
            }
            tcount = turned;

            EnemAdd ();
        }
    }

    /// <summary>
    /// Grows the newest target from 0 to 0.4 scale at 2 units per second, about 0.2 s, then sets
    /// exactly 0.4 because the last frame can overshoot.
    /// </summary>
    IEnumerator DiaIn() {
        targs [0].SetActive (true);
        float dd = 0;
        while (dd < 0.4f) {
            dd = dd + (Time.deltaTime * 2);

            targs [0].transform.localScale = new Vector3 (dd, dd, 0);

            yield return null;
        }
        targs [0].transform.localScale = new Vector3 (0.4f, 0.4f, 0);
    }

    /// <summary>
    /// Adds a target only while the first enemy has fewer than 3. The pick comes from the first
    /// extRandom extras: it must be inactive, farther than distanceRandom from the enemy, and not
    /// one of the two most recently collected squares. A rejected pick is rotated to the end of
    /// extras and the search recurses.
    /// </summary>
    public void EnemAdd() {
        if (enemys [0].targets.Count < 3) {
            if (undotarget <= 0) {
                int p = Random.Range (0, extRandom);

                if (!extras [p].activeSelf) {
                    if (Vector3.Distance (extras [p].transform.position, enemys [0].transform.position) > distanceRandom) {
                        if (extras [p] == dias [dias.Count - 1] || extras [p] == dias [dias.Count - 2]) {

                            extras.Add (extras [p]);
                            extras.RemoveAt (p);
                            EnemAdd ();

                        } else {

                            // Inserting at index 0 lets undo of code 11 find the target at the
                            // front. The used extra goes to the end of extras, where the
                            // undotarget path looks for it.
                            enemys [0].targets.Insert (0, extras [p]);

                            targs.Insert (0, extras [p]);

                            StartCoroutine ("DiaIn");
                          
                            extras.Add (extras [p]);

                            extras.RemoveAt (p);
                         
                            // A successful spawn resets the search window and is recorded as code
                            // 11.
                            extRandom = 5;
                            distanceRandom = 5;
                            TurnAction (11);
                            if (nontarg) {
                                nontarg = false;
                                enemys [0].FindTarget ();
                            }
                            // Difficulty by turned: under 6 gives stage 5 and distance 5, 6 to 14
                            // gives stage 3 and distance 4, and 15 or more gives stage 2 and
                            // distance 3.
                            if (turned < 6) {
                                stage = 5;
                            } else if (turned < 15) {
                                stage = 3;
                                distanceRandom = 4;
                            } else {
                                stage = 2;
                                distanceRandom = 3;
                            }
                        }
                    } else {
                        // Too close: each retry narrows the window by one. At 1 the distance drops
                        // by 2 and the window widens to 6. Example: distance 5 goes to 3, 1 and
                        // -1, then stops, and at -1 every candidate is far enough.
                        if (stage == 5) {
                            if (extRandom > 1) {

                                extras.Add (extras [p]);

                                extras.RemoveAt (p);
                                extRandom--;
                            } else {
                                if (distanceRandom >= 0) {
                                    distanceRandom = distanceRandom - 2;
                                    extRandom = 6;
                                }
                            }
                        } else if (stage == 3) {
                            if (extRandom > 1) {
                                extras.Add (extras [p]);

                                extras.RemoveAt (p);
                                extRandom--;
                            } else {

                                if (distanceRandom >= 0) {
                                    distanceRandom = distanceRandom - 2;
                                    extRandom = 6;
                                }
                            }
                        } else if (stage == 2) {
                            if (extRandom > 1) {
                                extras.Add (extras [p]);

                                extras.RemoveAt (p);
                                extRandom--;
                            } else {
                                if (distanceRandom >= 0) {
                                    distanceRandom = distanceRandom - 2;
                                    extRandom = 6;
                                }
                            }
                        }
                        EnemAdd ();
                    }
                } else {
                    // An extra that is already active is rotated to the end and the search
                    // retries.
                    extras.Add (extras [p]);

                    extras.RemoveAt (p);
                    EnemAdd ();
                }
            } else {
                // Re-spawn after an undone spawn: extras.Count - undotarget reaches the entries
                // that earlier spawns moved to the end. With two undone spawns the older sits at
                // Count - 2 and comes back first.
                enemys [0].targets.Insert (0, extras [extras.Count - undotarget]);
                targs.Insert (0, extras [extras.Count - undotarget]);
                StartCoroutine ("DiaIn");
                int r = extras.Count - undotarget;

                extras.Insert (r, extras [r]);

                extras.RemoveAt (r);
                undotarget--;
                distanceRandom = 5;
                TurnAction (11);
                if (nontarg) {
                    nontarg = false;
                    enemys [0].FindTarget ();
                }
            }
        }
    }

    /// <summary>
    /// Every enemy re-validates its targets, after squares were deleted.
    /// </summary>
    public void EnemPathCheck() {

        if (enemys.Count >= 1) {

            for (int i = 0; i < enemys.Count; i++) {
                enemys [i].TargetCheck ();
            }
        }
    }

    /// <summary>
    /// Places the last pooled fake target on node pos, adds it to targs and to every enemy's
    /// targets, charges 3 squares and records code 4. It expects FakeTarPwr to have armed canFake
    /// and the pool to be non-empty.
    /// </summary>
    public void FakeTar(WaypointNode pos) {
        int r = faketargs.Count - 1;

        faketargs [r].gameObject.transform.position = pos.position;
        faketargs [r].gameObject.SetActive (true);
        nodesFaked.Add (pos);
        targs.Add (faketargs [r]);
        for (int i = 0; i < enemys.Count; i++) {
            enemys [i].targets.Add (faketargs [r]);
        }
        canFake = false;
        faketargs.RemoveAt (r);
        Ftarbutton.interactable = true;
        diaCount = diaCount - 3;
        diaText.text = diaCount.ToString ();
        if (diaCount < 3) {
            if (darkMode) {
                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
            } else {
                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
            }
            if (diaCount < 2) {
                if (darkMode) {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                } else {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                }
            }
        } else {

            Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
        }
        TurnAction (4);
        clickSound.pitch = 1;
        clickSound.Play ();
    }

    /// <summary>
    /// Arms fake-target placement only outside game over, with no fake active and at least 3
    /// squares; otherwise the camera shakes, with a message when squares are short.
    /// </summary>
    public void FakeTarPwr() {
        if (!gameOverUndo && nodesFaked.Count == 0) {
            if (diaCount >= 3) {
                canFake = true;
                Ftarbutton.interactable = false;
                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (137,136,135, 255);
            } else {
                bottmText.text = "you need 3 squares";
                CancelInvoke ("ClearBotTxt");
                Invoke ("ClearBotTxt", 3);
                mc.DoShake ();
            }
        } else {
            mc.DoShake ();
        }
    }
    /// <summary>
    /// Arms freeze when a charge is left. A press while already armed is ignored, and game over
    /// only shakes the camera.
    /// </summary>
    public void FreezeEnPwr() {
        if (!canFreeze) {
            if (!gameOverUndo) {
                if (FreezePwr >= 1) {
                    canFreeze = true;
                    Freezebutton.interactable = false;
                    Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (137,136,135, 255);
                }
            } else {
                mc.DoShake ();
            }
        }
    } 

    /// <summary>
    /// Arms delete under the same rules as freeze, using deletePwr.
    /// </summary>
    public void DeleteSqPwr() {
        if (!delSq) {
            if (!gameOverUndo) {
                if (deletePwr >= 1) {

                    delSq = true;
                    Deletebutton.interactable = false;
                    Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (137,136,135, 255);
                }
            } else {
                mc.DoShake ();
            }
        }
    }

    /// <summary>
    /// w chooses the power: 0 double move, 1 freeze, 2 fake target, any other value delete. It
    /// calls a static method of an Android Java class, locks the extra button until UndoExtra,
    /// records code 9 before the power's own entry, keeps w in eu, grants one charge and arms that
    /// power at once.
    /// </summary>
    public void ExtraPwr(int w) {
        if (w == 0 && !DoubleMbutton.interactable) {
            mc.DoShake();
            return;
        }
        if (gameOverUndo) {
            mc.DoShake ();
            return;
        }
        new AndroidJavaClass("com.selrobex.KdTool").CallStatic ("showKds", new object[]{ "video", 4 });
        Extrabutton.interactable = false;
        TurnAction (9);
        eu = w;
        if (eu == 0) {
 
            DoublePwr = DoublePwr + 1;
            if (DoublePwr == 1) {
                DoubleMbutton.GetComponentInChildren<Text> ().text = string.Empty;
                DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            } else {
                DoubleMbutton.GetComponentInChildren<Text> ().text = DoublePwr.ToString ();
            }
            DoubleMbutton.gameObject.SetActive (true);
            DoubleMPwr();
        } else if (eu == 1) {
          
            FreezePwr = FreezePwr + 1;
            if (FreezePwr == 1) {
                Freezebutton.GetComponentInChildren<Text> ().text = string.Empty;
                Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            } else {
                Freezebutton.GetComponentInChildren<Text> ().text = FreezePwr.ToString ();
            }
            Freezebutton.gameObject.SetActive (true);

            FreezeEnPwr ();

        } else if (eu == 2) {
            if (faketargs.Count >= 1) {
                // The extra fake target is cloned from the pool, the done list or the last target,
                // placed at (0, -7, -1) and added to the pool.
                GameObject Nfaketar = Instantiate (faketargs [0], new Vector3 (0, -7, -1), Quaternion.identity);
                faketargs.Add (Nfaketar);
            } else if (faketargsDone.Count >= 1) {
                GameObject Nfaketar = Instantiate (faketargsDone [0], new Vector3 (0, -7, -1), Quaternion.identity);
                faketargs.Add (Nfaketar);
            } else {
                GameObject Nfaketar = Instantiate (targs [targs.Count - 1], new Vector3 (0, -7, -1), Quaternion.identity);
                faketargs.Add (Nfaketar);
            }
            FaketarPwr = FaketarPwr + 1;
            if (FaketarPwr == 1) {
                Ftarbutton.GetComponentInChildren<Text> ().text = string.Empty;
                Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            } else {
                Ftarbutton.GetComponentInChildren<Text> ().text = FaketarPwr.ToString ();
            }
            Ftarbutton.gameObject.SetActive (true);
            FakeTarPwr ();
        } else {
          
            deletePwr = deletePwr + 1;
            if (deletePwr == 1) {
                Deletebutton.GetComponentInChildren<Text> ().text = string.Empty;
                Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (112, 112, 112, 255);
            } else {
                Deletebutton.GetComponentInChildren<Text> ().text = deletePwr.ToString ();
            }
            Deletebutton.gameObject.SetActive (true);
            DeleteSqPwr ();
        }
    }

    /// <summary>
    /// Reverses ExtraPwr for the power in eu and reopens the extra button. For double move, the
    /// button stays locked while the last entry is still 6 or 7, and a 7 also restores secDouble.
    /// </summary>
    void UndoExtra() {
        Extrabutton.interactable = true;
        usedExtra = false;
        if (eu == 0) {
            
            DoublePwr--;
            if (turnsActs.Count >= 1) {
                if (turnsActs [turnsActs.Count - 1] == 6) {
                    DoubleMbutton.interactable = false;
                } else if (turnsActs [turnsActs.Count - 1] == 7) {
                    DoubleMbutton.interactable = false;
                    secDouble = true;
                }
            }
            if (DoublePwr == 1) {
                DoubleMbutton.GetComponentInChildren<Text> ().text = string.Empty;
            } else if (DoublePwr == 0) {
                DoubleMbutton.GetComponentInChildren<Text> ().text = string.Empty;
                if (darkMode) {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                } else {
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                }
            } else {
                DoubleMbutton.GetComponentInChildren<Text> ().text = DoublePwr.ToString ();
            }
        } else if (eu == 1) {
         
            FreezePwr--;
            if (FreezePwr == 1) {
                Freezebutton.GetComponentInChildren<Text> ().text = string.Empty;
            } else if (FreezePwr == 0) {
                Freezebutton.GetComponentInChildren<Text> ().text = string.Empty;
                Freezebutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
            } else {
                Freezebutton.GetComponentInChildren<Text> ().text = FreezePwr.ToString ();
            }
        } else if (eu == 2) {
            FaketarPwr--;
            // Destroys the last pooled fake target, the end where ExtraPwr appended its clone.
            Destroy (faketargs [faketargs.Count - 1]);
            faketargs.RemoveAt (faketargs.Count - 1);
            if (FaketarPwr == 1) {
                Ftarbutton.GetComponentInChildren<Text> ().text = string.Empty;
            } else if (FaketarPwr == 0) {
                Ftarbutton.GetComponentInChildren<Text> ().text = string.Empty;
                if (darkMode) {
                    Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (78, 78, 78, 255);
                } else {
                    Ftarbutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
                }
            } else {
                Ftarbutton.GetComponentInChildren<Text> ().text = FaketarPwr.ToString ();
            }
        } else {
           
            deletePwr--;
            if (deletePwr == 1) {
                Deletebutton.GetComponentInChildren<Text> ().text = string.Empty;
            } else if (deletePwr == 0) {
                Deletebutton.GetComponentInChildren<Text> ().text = string.Empty;
                Deletebutton.GetComponentInChildren<Image> ().color = new Color32 (187,185,184,255);
            } else {
                Deletebutton.GetComponentInChildren<Text> ().text = deletePwr.ToString ();
            }
        }
     
    }

    /// <summary>
    /// Spends 2 squares, arms doubleMove and records code 6. It is ignored while a double move is
    /// already armed and only shakes during game over.
    /// </summary>
    public void DoubleMPwr() {
        if (!gameOverUndo) {
            if (!doubleMove) {
                if (diaCount >= 2) {
                    diaCount = diaCount - 2;
                    diaText.text = diaCount.ToString ();
                    doubleMove = true;
                    TurnAction (6);
                    DoubleMbutton.GetComponentInChildren<Image> ().color = new Color32 (137,136,135, 255);
                } else {
                    bottmText.text = "you need 2 squares";
                    CancelInvoke ("ClearBotTxt");
                    Invoke ("ClearBotTxt", 3);
                    mc.DoShake ();
                }
            }
        } else {
            mc.DoShake ();
        }
    }

    /// <summary>
    /// End-of-level chain: EnCont, 0.2 s later EnCheck, 0.4 s later LvlCont, 2.3 s later
    /// ProceedNext. Each CancelInvoke restarts the delay instead of queueing a second call.
    /// </summary>
    public void EnCont() {
        CancelInvoke ("EnCheck");
        Invoke ("EnCheck", 0.2f);
    }
    public void UndonF() {
       
        undOnE = false;
    }
    void UndonFa() {
        undOnE = false;
    }

    void EnCheck() {
        CancelInvoke ("LvlCont");
        Invoke ("LvlCont", 0.4f);
    }
    /// <summary>
    /// Plays the completion sound when Start found one and passes the score to mc.NextLvl.
    /// </summary>
    public void LvlCont() {
        if (CompSound != null) {
            CompSound.Play ();
        }
        FFButton.SetActive (false);
        ClearBotTxt ();

        mc.NextLvl (false,turned);
        Invoke ("ProceedNext", 2.3f);
    }
    /// <summary>
    /// When Adm.raInt is 1 only the menu fades. Otherwise preference "Showed" toggles, so
    /// ShowInterstitial runs every second time.
    /// </summary>
    public void ProceedNext() {

        if (Adm.raInt == 1 ) {
            StartCoroutine ("GOAlpha");
            return;
        } else {
            if (PlayerPrefs.GetInt ("Showed") == 1) {
                PlayerPrefs.SetInt ("Showed", 0);
                Adm.ShowInterstitial ();
            } else {
                PlayerPrefs.SetInt ("Showed", 1);
            }
        }
        StartCoroutine ("GOAlpha");

    }
    /// <summary>
    /// Fades the menu out when it is more than half visible, otherwise activates and fades it in.
    /// At 0.05 per frame a full fade takes about 19 frames before the exact end value is set.
    /// </summary>
    IEnumerator GOAlpha() {
       
        if(GoMenu.alpha> 0.5f){
   
            
             while (GoMenu.alpha > 0.05f) {
                GoMenu.alpha = GoMenu.alpha-0.05f;
            
                yield return null;
            }
            GoMenu.alpha = 0;
        } else {
            
            GoMenu.gameObject.SetActive (true);
             while (GoMenu.alpha < 0.95f) {
                GoMenu.alpha = GoMenu.alpha+0.05f;
            
                yield return null;
            }
            GoMenu.alpha = 1;
        }



    }
    /// <summary>
    /// Enters game-over state: the flags are set, blocked nodes tick and the spawn check runs
    /// through CanClickCont, and the end button and prompt appear. The next Undo leaves this state.
    /// </summary>
    public void GameOver() {
        gameOverUndo = true;
        overUndon = true;
        canClick = true;
        CanClickCont ();
        undoAnim.Play ();
        mc.DoSlientShake ();
        FFButton.SetActive (true);
        bottmText.text = "undo or end the round";
        
    }
    void ClearBotTxt() {
        bottmText.text = string.Empty;
    }
    public void CamShake() {
        mc.DoShake ();
    }
}
