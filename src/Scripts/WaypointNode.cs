using System.Collections.Generic;
using UnityEngine;

// One hex of the board; the engine sends it OnMouseUp when the player taps it.
// A hex that is already blocked can't take the tap: the camera shakes, as on a square or a triangle.
// So no tap makes TurnAction(1) ("enAct"), and UndoDouble has nothing to take back.
// No tap restarts an endless count, so doubleCounter and postDoubleCounter stay false and Counter() and
// UndoNode() go by ucount alone.
public class WaypointNode : MonoBehaviour
{
    public GameManager gm;
    public GameManEndless gme;
    public bool endls;
    public GameObject dia;          //this hex's square, if any
    public Vector3 position;
    public List<WaypointNode> neighbors;
    public bool blocked;
    public bool undon;              //this hex's fake target was used, or given back by undo
    public int ucount;              //endless: turns since the block
    public bool doubleCounter;
    public bool postDoubleCounter;

    int enOn;       //the triangles that stand here
    bool faked;     //a fake target stands here
    bool dark;
    SpriteRenderer sr;

    public void StartColor(bool darkk)
    {
        dark = darkk;
        sr = GetComponent<SpriteRenderer>();
        sr.color = FreeCol();
    }

    void OnMouseUp()
    {
        if (!(endls ? gme.canClick : gm.canClick))
        {
            return;
        }
        bool free = !blocked && enOn == 0 && !faked && !(dia != null && dia.activeSelf);
        if (endls ? gme.gameOverUndo : gm.gameOverUndo)
        {
            CamShake();
        }
        else if (endls ? gme.canFake : gm.canFake)
        {
            if (free)
            {
                faked = true;
                undon = false;
                sr.color = FakeCol();
                if (endls) { gme.FakeTar(this); } else { gm.FakeTar(this); }
            }
            else { CamShake(); }
        }
        else if (endls ? gme.delSq : gm.delSq)
        {
            if (dia != null && dia.activeSelf)
            {
                (endls ? gme.dias : gm.dias).Add(dia);
                dia.SetActive(false);
                TurnAction(8);
            }
            else { CamShake(); }
        }
        else if (free)
        {
            blocked = true;
            ucount = 0;
            sr.color = BlockCol();
            (endls ? gme.nodesBlckd : gm.nodesBlckd).Add(this);
            TurnAction(0);
        }
        else { CamShake(); }
    }

    public void Counter()       //endless: one more turn since the block; the tenth frees the hex
    {
        if (blocked)
        {
            ucount++;
            if (ucount >= 10)
            {
                blocked = false;
                ucount = 0;
                sr.color = FreeCol();
            }
            else { sr.color = Color.Lerp(BlockCol(), FreeCol(), ucount / 10f); }
        }
    }

    public void UndoNode()
    {
        if (endls && ucount > 1)
        {
            ucount--;
            sr.color = Color.Lerp(BlockCol(), FreeCol(), ucount / 10f);
        }
        else
        {
            blocked = false;
            ucount = 0;
            sr.color = FreeCol();
        }
    }

    public void UndoDouble()
    {
        //the managers' undo of a TurnAction(1), which nothing here makes
    }

    public void OnEnColor()
    {
        enOn++;
        sr.color = dark ? new Color32(100, 100, 100, 255) : new Color32(159, 160, 160, 255);
    }

    public void OutEnColor()
    {
        enOn--;
        if (enOn > 0)
        {
            return;
        }
        if (undon)      //the fake target here is back when undo gave it, else used up
        {
            faked = endls ? gme.undOnE : gm.undOnE;
            if (faked)
            {
                if (endls) { gme.UndonF(); } else { gm.UndonF(); }
            }
        }
        sr.color = faked ? FakeCol() : FreeCol();
    }

    public void OutFakeColor()
    {
        faked = false;
        sr.color = FreeCol();
    }

    public void OnDia()
    {
        sr.color = FreeCol();
    }

    public void UndoDelete()
    {
        dia.SetActive(true);
    }

    Color32 FreeCol()
    {
        return dark ? new Color32(68, 68, 68, 255) : new Color32(199, 200, 200, 255);
    }

    Color32 BlockCol()
    {
        return dark ? new Color32(150, 150, 150, 255) : new Color32(112, 112, 112, 255);
    }

    Color32 FakeCol()
    {
        return dark ? new Color32(90, 90, 90, 255) : new Color32(137, 136, 135, 255);
    }

    void TurnAction(int t)
    {
        if (endls) { gme.TurnAction(t); } else { gm.TurnAction(t); }
    }

    void CamShake()
    {
        if (endls) { gme.CamShake(); } else { gm.CamShake(); }
    }
}
