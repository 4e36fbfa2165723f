/*
 * Runs one maze level: some path cells are hidden, and the player fills each hole by selecting a
 * sample piece and then clicking the hole. Start hides the cells, either chosen at random or taken
 * from missingPieces, and sets each sample to match one hidden cell. The OK button checks every
 * hole against the cell's starting state from MazeCellController. On success the character walks
 * the path cell by cell and LevelDone(1) is raised; on failure LevelDone(0) is raised after one
 * second. Sound and life handling is left to listeners of DoSound, and UpdateMissingPieces lets a
 * listener keep the holes so a replay shows the same ones.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using DG.Tweening;
using System.Collections.Generic;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.GameUtil;
using EduUtils.Interface;

public class MazeRunner : MonoBehaviour
{
    public ParticleSystemCleaner goodEffectPrefab;
    public ObjectSequence[] goodPieces;
    public ObjectSequence[] samplePieces;
    public Transform rockarel;
    public Animator rockarelAnimator;
    public GameObject okButton;

    /// <summary>
    /// Seconds the character takes to move from one cell to the next.
    /// </summary>
    public float rockerelUnitSpeed = 0.3f;

    public bool canClick;

    /// <summary>
    /// Indices into goodPieces of the hidden cells. When it is set before Start, the level rebuilds
    /// those same holes instead of picking new ones.
    /// </summary>
    [HideInInspector]
    public List<int> missingPieces;

    private ObjectSequence samplePieceSelected;

    /// <summary>
    /// LevelDone gives 1 for a solved level and 0 for a failed one. DoSound gives 0 for a wrong
    /// answer, 1 for a correct one and 2 for a placed piece.
    /// </summary>
    public event UnityAction<int> LevelDone;
    public event UnityAction<int> DoSound;
    public event UnityAction<List<int>> UpdateMissingPieces;

    void Start()
    {
        if(this.missingPieces == null)
        {
            missingPieces = new List<int>();

            for (int i = 0; i < samplePieces.Length; i++)
            {
                int pieceIndex;
                do
                {
                    // With an int range the upper bound is excluded, so the first and last cells
                    // never become holes. The loop can only finish if samplePieces.Length is at
                    // most goodPieces.Length - 2.
                    pieceIndex = Random.Range(1, goodPieces.Length - 1);
                } while (missingPieces.Contains(pieceIndex));
                missingPieces.Add(pieceIndex);

                // Only the sprite is hidden; the cell keeps its frame and rotation, which the
                // matching sample copies below.
                goodPieces[pieceIndex].CurrentChild.GetComponent<SpriteRenderer>().enabled = false;

                // Adds a clickable area to the hole, since its hidden sprite cannot be clicked.
                BoxCollider2D bColl = goodPieces[pieceIndex].gameObject.AddComponent<BoxCollider2D>();
                bColl.size = new Vector2(2.1f, 2.1f);
                goodPieces[pieceIndex].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += this.MissingPieceClicked;

                samplePieces[i].setCurrentChildIndex(goodPieces[pieceIndex].CurrentChildIndex);
                samplePieces[i].CurrentChild.transform.rotation = goodPieces[pieceIndex].CurrentChild.transform.rotation;
            }

            if(this.UpdateMissingPieces != null)
            {
                // Passes the new holes out so that a replay of this level can reuse them.
                this.UpdateMissingPieces(missingPieces);
            }
        }
        else
        {
            // Sample i is paired with missingPieces[i], so the list must hold at least as many
            // entries as there are samples.
            for (int i = 0; i < samplePieces.Length; i++)
            {
                goodPieces[missingPieces[i]].CurrentChild.GetComponent<SpriteRenderer>().enabled = false;

                BoxCollider2D bColl = goodPieces[missingPieces[i]].gameObject.AddComponent<BoxCollider2D>();
                bColl.size = new Vector2(2.1f, 2.1f);
                goodPieces[missingPieces[i]].gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += this.MissingPieceClicked;

                samplePieces[i].setCurrentChildIndex(goodPieces[missingPieces[i]].CurrentChildIndex);
                samplePieces[i].CurrentChild.transform.rotation = goodPieces[missingPieces[i]].CurrentChild.transform.rotation;
            }
        }

        foreach (ObjectSequence samplePiece in samplePieces)
        {
            samplePiece.gameObject.AddComponent<SequenceMouseEvent>().MouseEvent += this.SamplePieceClicked;
        }
        okButton.AddComponent<MouseEventSystem>().MouseEvent += this.OkButtonClicked;

        PutQ();
    }

    private void OkButtonClicked(GameObject target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            if (this.AllGoodPiecesFound())
            {
                this.canClick = false;
                Debug.Log("GOOD PATH");
                
                if(this.DoSound != null)
                {
                    this.DoSound(1);
                }

                // Plays a success effect at the world origin before the character starts walking.
                Instantiate(this.goodEffectPrefab, Vector3.zero, Quaternion.identity);
                StartCoroutine(MoveRockarel());
            }
            else
            {
                this.canClick = false;
                Debug.Log("BAD PATH");

                if(this.DoSound != null)
                {
                    this.DoSound(0);
                }

                // The delay lets the wrong-answer sound play before the level is rebuilt.
                this.Invoke("ResetLevel", 1f);
            }
        }
    }

    void ResetLevel()
    {
        if (this.LevelDone != null)
        {
            this.LevelDone(0);
        }
    }

    private void SamplePieceClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && canClick)
        {
            // A first click selects and tints a sample red, clicking it again deselects it, and
            // clicking another sample moves the selection.
            if (this.samplePieceSelected == null)
            {
                this.samplePieceSelected = target;
                samplePieceSelected.CurrentChild.GetComponent<SpriteRenderer>().color = Color.red;
            }
            else if(this.samplePieceSelected == target)
            {
                samplePieceSelected.CurrentChild.GetComponent<SpriteRenderer>().color = Color.white;
                this.samplePieceSelected = null;
            }
            else
            {
                samplePieceSelected.CurrentChild.GetComponent<SpriteRenderer>().color = Color.white;
                this.samplePieceSelected = target;
                samplePieceSelected.CurrentChild.GetComponent<SpriteRenderer>().color = Color.red;
            }
        }
    }

    private void MissingPieceClicked(ObjectSequence target, MouseEventType type)
    {
        if (type == MouseEventType.CLICK && this.canClick)
        {
            if (this.samplePieceSelected == null)
            {
                return;
            }

            SpriteRenderer sr = target.CurrentChild.GetComponent<SpriteRenderer>();
            // A visible sprite means the hole is already filled, so a placed piece cannot be
            // replaced.
            if (sr.enabled)
            {
                return;
            }
            this.canClick = false;

            // Each sample can be placed only once: it stops reacting to clicks and its sprite is
            // hidden below.
            this.samplePieceSelected.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= this.SamplePieceClicked;

            if (this.DoSound != null)
            {
                this.DoSound(2);
            }

            sr.enabled = true;
            // The hole takes the sample's frame and rotation; whether they match the cell's
            // original is checked only when OK is pressed.
            target.setCurrentChildIndex(this.samplePieceSelected.CurrentChildIndex);
            target.transform.rotation = this.samplePieceSelected.CurrentChild.transform.rotation;

            this.samplePieceSelected.CurrentChild.GetComponent<SpriteRenderer>().enabled = false;

            this.samplePieceSelected = null;

            this.canClick = true;
        }
    }

    IEnumerator MoveRockarel()
    {
        this.rockarelAnimator.enabled = true;
        // The character walks every cell in array order, so goodPieces must list the path from
        // start to end.
        for (int i = 0; i < goodPieces.Length; i++)
        {
            RotateRockarel(goodPieces[i].transform.position);
            rockarel.DOMove(goodPieces[i].transform.position, this.rockerelUnitSpeed).SetEase(Ease.Linear);
            // The extra 0.01 seconds lets each tween finish before the next one starts; with 20
            // cells at 0.3 seconds the walk takes about 6.2 seconds.
            yield return new WaitForSeconds(this.rockerelUnitSpeed + 0.01f);
        }
        this.rockarelAnimator.enabled = false;

        if(this.DoSound != null)
        {
            this.DoSound(1);
        }

        Instantiate(this.goodEffectPrefab, Vector3.zero, Quaternion.identity).ParticleSystemDone += this.GoodEffectDone;
    }

    void RotateRockarel(Vector3 targetPosition)
    {
        Vector3 diff = targetPosition - rockarel.position;
        // The minus 90 degrees turns a sprite that faces up toward the target. For a target
        // straight to the right, Atan2 gives 0, so the angle is -90.
        float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 90;
        rockarel.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void GoodEffectDone(ParticleSystemEvent target)
    {
        if (this.UpdateMissingPieces != null)
        {
            // Null tells the listener to drop the saved holes, so the next level picks new ones.
            this.UpdateMissingPieces(null);
        }
        Debug.Log("END LEVEL GOOD");
        if (this.LevelDone != null)
        {
            this.LevelDone(1);
        }
    }

    private bool AllGoodPiecesFound()
    {
        bool allFound = true;
        // A hole counts as correct only if it is filled and both its frame and its rotation equal
        // the values recorded at start. With no holes the result is true.
        for (int i = 0; i < missingPieces.Count; i++)
        {
            MazeCellController mCC = goodPieces[missingPieces[i]].gameObject.GetComponent<MazeCellController>();
            if (goodPieces[missingPieces[i]].CurrentChildIndex != mCC.originalSequenceIndex || 
                goodPieces[missingPieces[i]].transform.rotation != mCC.originalRotation ||
                goodPieces[missingPieces[i]].CurrentChild.GetComponent<SpriteRenderer>().enabled == false)
            {
                allFound = false;
                break;
            }
        }

        return allFound;
    }

    private void PutQ()
    {
        canClick = true;
    }
}
