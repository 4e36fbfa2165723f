/*
 * Runs a matching round game: left-hand words are drawn at random from even child indexes, and
 * each right-hand slot shows a word from the next (odd) index. Start caches the chess piece
 * positions and wires click handlers, then DoStart builds a round, DisplayWords slides the words
 * in and DoStep offers one left row at a time. A click on a right word or right piece calls
 * CheckCombination, which jumps the piece on a match or bounces it back and costs a life on a
 * miss. The shared canClick flag gates every click, and stepIndex, Asked and the index lists carry
 * state between rounds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using DG.Tweening;

using EduUtils.GameUtil;
using EduUtils.Interface;
using EduUtils.Visual;
using EduUtils.Events;
using EduUtils.Sound;

public class ChessWordsGame : MainGameScript
{
    /// <summary>
    /// WordsRandom supplies the child indexes of the left words; LeftWordsRnd supplies which left
    /// word's partner is placed in each right slot.
    /// </summary>
    private Randomizer WordsRandom;
    private Randomizer LeftWordsRnd;
    private int WordIndex;

    /// <summary>
    /// Partner index of each left word, in left row order; for a left word at child 4 the entry is
    /// 5, and IsLiniear compares this list with LeftIndexes.
    /// </summary>
    private List<int> RightWordsIndex = new List<int>();
    /// <summary>
    /// Even indexes already shown, kept across rounds so words do not repeat until the pool is
    /// trimmed in DoStart.
    /// </summary>
    private List<Index> usedIndexes = new List<Index>();
    private List<int> LeftIndexes = new List<int>();
    /// <summary>
    /// Right pieces already matched this round; DoResset leaves their colliders off.
    /// </summary>
    private List<GameObject> UsedPieces = new List<GameObject>();

    public LifeHUD lifeHud;

    /// <summary>
    /// Row i of the left arrays pairs with row i of the right arrays, and Start and DoStart index
    /// the right arrays with left lengths, so all four arrays need the same length.
    /// </summary>
    public ObjectSequence[] LeftWordsSequence;
    public ObjectSequence[] RightWordsSequence;

    public ObjectSequence[] LeftChessPieces;
    public ObjectSequence[] RightChessPieces;

    public Sprite orangeCadru;
    public Sprite whiteCadru;

    private SoundManager sManager;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;
    private SoundClip clickFXClip;

    public AudioClip GoodFX;
    public AudioClip BadFX;
    public AudioClip ClickFX;

    public ParticleSystemCleaner StarsFX;

    /// <summary>
    /// Cleared whenever a click is being resolved and set again only when a tween finishes, so
    /// input during animations is ignored.
    /// </summary>
    public bool canClick;

    /// <summary>
    /// Start positions of the pieces, restored at every DoStart because matched pieces are moved
    /// and left pieces are slid in.
    /// </summary>
    private Vector3[] LeftChessInitPositions;
    private Vector3[] RightChessInitPosition;

    private int LeftIndex;

    /// <summary>
    /// Wrapper for a used index; List.Contains compares these structs by field value, so two Index
    /// values with the same number count as equal.
    /// </summary>
    public struct Index
    {
        public int index;
    }

    /// <summary>
    /// Row currently being asked; CheckCombination advances it after each match.
    /// </summary>
    private int stepIndex;

    /// <summary>
    /// Rounds played, shown read-only in the inspector: Start sets -1 and each DoStart adds 1, so
    /// the first round runs with 0.
    /// </summary>
    [ReadOnly]
    public int Asked;
    /// <summary>
    /// Last round value of Asked; with ToAsk 2, rounds run with Asked 0, 1 and 2, and the game ends
    /// after the third.
    /// </summary>
    public int ToAsk;
    /// <summary>
    /// Length in seconds of the jump of a right piece onto the left piece after a match.
    /// </summary>
    public int jDuration;

    void Start()
    {
        // Resetting the sound manager first drops clips from an earlier scene before this game's
        // three effects are added.
        SoundManager.reset();

        sManager = SoundManager.getInstance();
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");
        clickFXClip = sManager.addSound(ClickFX, "SFX"); 

        Asked = -1;

        WordsRandom = new Randomizer(0, 37);
        LeftWordsRnd = new Randomizer(0, RightWordsSequence.Length - 1);

        LeftChessInitPositions = new Vector3[LeftChessPieces.Length];
        RightChessInitPosition = new Vector3[RightChessPieces.Length];
        for(int i = 0; i < LeftChessPieces.Length; i++)
        {
            LeftChessInitPositions[i] = LeftChessPieces[i].transform.position;
            RightChessInitPosition[i] = RightChessPieces[i].transform.position;
        }

        // A word and the piece on the same row share an index, so clicking either one answers for
        // that row.
        for (int i = 0; i < RightWordsSequence.Length; i++)
        {
            RightWordsSequence[i].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += DoWordRightClick;
            RightChessPieces[i].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent += DoChessRightClick;

        }
        DoStart();
    }

    void DoStart()
    {
        // Clearing these per-round lists keeps RightWordsIndex and UsedPieces to the current round
        // only; usedIndexes is kept on purpose.
        stepIndex = 0;
        RightWordsIndex.Clear();
        UsedPieces.Clear();
        for (int i = 0; i < LeftWordsSequence.Length; i++)
        {
            // Draws until it gets an even index not used before, so a left word appears once until
            // all 19 even indices from 0 to 36 have been used; then only this round's stay barred.
            if (usedIndexes.Count >= 19)
            {
                usedIndexes.RemoveRange(0, usedIndexes.Count - i);
            }
            do
            {
                WordIndex = WordsRandom.getRandom();
                Index ind = new Index();
                ind.index = WordIndex;

                if (!IsOdd(WordIndex) && !usedIndexes.Contains(ind))
                {
                    break;
                }
                else
                {
                    continue;
                }

            } while (true);

            LeftWordsSequence[i].setCurrentChildIndex(WordIndex);
            usedIndexes.Add(new Index { index = WordIndex });
            // The right-hand partner of an even left word is always the next odd child index.
            RightWordsIndex.Add(WordIndex + 1);
        }

        // Reshuffles until the right column differs from the left order; with left rows 4, 10, 22,
        // 8 and draws 0, 1, 2, 3, LeftIndexes becomes 5, 11, 23, 9, equal to RightWordsIndex, so
        // it is drawn again.
        do
        {
            SetRightWords();
        } while (IsLiniear());

        // Restores every row: left pieces shown again, both pieces back at their start, right
        // colliders on, and all left frames white before DoStep marks one orange.
        for (int i = 0; i < LeftChessPieces.Length; i++)
        {
            LeftChessPieces[i].gameObject.SetActive(true);
            LeftChessPieces[i].transform.position = LeftChessInitPositions[i];
            RightChessPieces[i].transform.position = RightChessInitPosition[i];

            RightChessPieces[i].GetComponent<BoxCollider2D>().enabled = true;

            LeftWordsSequence[i].transform.parent.GetComponent<SpriteRenderer>().sprite = whiteCadru;
        }

        // Counts this round; CheckCombination compares it with ToAsk once the last row is matched.
        Asked++;
        foreach(Index i in usedIndexes)
        {
            Debug.Log(i.index);
        }
        StartCoroutine(DisplayWords());
    }

    /// <summary>
    /// For each right slot draws a left row and shows that row's partner word, recording the shown
    /// index in LeftIndexes in slot order.
    /// </summary>
    void SetRightWords()
    {
        LeftIndexes.Clear();
        for (int i = 0; i < RightWordsSequence.Length; i++)
        {
            LeftIndex = LeftWordsRnd.getRandom();
            RightWordsSequence[i].setCurrentChildIndex(RightWordsIndex[LeftIndex]);
            LeftIndexes.Add(RightWordsIndex[LeftIndex]);
        }
    }

    /// <summary>
    /// True when each right slot holds the partner of the left word on the same row, which would
    /// make the answers line up straight across.
    /// </summary>
    bool IsLiniear()
    {
        return Enumerable.SequenceEqual(RightWordsIndex, LeftIndexes); 
    }

    /// <summary>
    /// Waits half a second, slides each left and right word frame to its board column with a 0.1
    /// second stagger, then waits for the slide to finish before the first step.
    /// </summary>
    IEnumerator DisplayWords()
    {
        yield return new WaitForSeconds(0.5f);

        for (int i = 0; i < LeftWordsSequence.Length; i++)
        {
            LeftWordsSequence[i].transform.parent.DOMoveX(-7.19f, 0.5f);
            RightWordsSequence[i].transform.parent.DOMoveX(7.19f, 0.5f);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);

        DoStep();

    }

    /// <summary>
    /// Gives true for odd values. DoStart keeps only even indexes.
    /// </summary>
    public static bool IsOdd(int value)
    {
        return !(value % 2 == 0);
    }

    /// <summary>
    /// Marks the current left word with the orange frame and slides its piece in; clicks are
    /// allowed only once that move completes.
    /// </summary>
    void DoStep()
    {
        LeftWordsSequence[stepIndex].transform.parent.GetComponent<SpriteRenderer>().sprite = orangeCadru;
        LeftChessPieces[stepIndex].transform.DOLocalMoveX(0.77f, 1f).OnComplete(() =>
        {
            canClick = true;
        });
    }

    /// <summary>
    /// Handles clicks on right pieces; only a full click while canClick is set counts, and the
    /// piece's array position is the row passed on.
    /// </summary>
    void DoChessRightClick(ObjectSequence target, MouseEventType type)
    {
        if(type == MouseEventType.MOUSE_CLICK && canClick)
        {
            int index = System.Array.IndexOf(RightChessPieces, target);

            sManager.Play(clickFXClip);

            CheckCombination(index);
        }
    }

    /// <summary>
    /// Same as the piece handler but for right words, using the word's array position as the row.
    /// </summary>
    void DoWordRightClick(ObjectSequence target, MouseEventType type)
    {
        if(type == MouseEventType.MOUSE_CLICK && canClick)
        {
            int index = System.Array.IndexOf(RightWordsSequence, target);

            sManager.Play(clickFXClip);

            CheckCombination(index);
        }
    }

    /// <summary>
    /// Compares the clicked right row with the current left row: the right word's child index must
    /// equal the left word's index plus one.
    /// </summary>
    void CheckCombination(int value)
    {
        canClick = false;
        int rightValue = (int)RightWordsSequence[value].CurrentChildIndex;
        
        int leftValue = (int)(LeftWordsSequence[stepIndex].CurrentChildIndex + 1);


        if(leftValue == rightValue)
        {
            Debug.Log("Good!");

                // The matched right piece jumps onto the current left piece; all the round
                // bookkeeping runs only when that jump completes.
                RightChessPieces[value].transform.DOMove(LeftChessPieces[stepIndex].transform.position, jDuration).OnComplete(() =>
                {
                    sManager.Play(goodFXClip);

                    Instantiate(StarsFX, Vector2.zero, Quaternion.identity);

                    LeftChessPieces[stepIndex].gameObject.SetActive(false);
                    // The matched piece is taken out of play and remembered so DoResset does not
                    // switch its collider back on.
                    RightChessPieces[value].GetComponent<BoxCollider2D>().enabled = false;
                    UsedPieces.Add(RightChessPieces[value].gameObject);

                    LeftWordsSequence[stepIndex].transform.parent.DOMoveX(-13f, 1f).SetEase(Ease.OutBack);
                    RightWordsSequence[value].transform.parent.DOMoveX(13f, 1f).SetEase(Ease.OutBack);

                    // Four rows are asked per round: after stepIndex reaches 4 the game either
                    // ends or builds a new round one second later.
                    stepIndex++;

                    if (stepIndex <= 3)
                    {
                        Invoke("DoStep", 1f);
                    }
                    else
                    {
                        if (Asked >= ToAsk)
                        {
                            Invoke("DoEndGame", 1f);
                        }
                        else
                        {
                            Invoke("DoStart", 1f);
                        }

                    }

                    // Runs after stepIndex has moved on, turning the colliders disabled by earlier
                    // misses back on for the next row.
                    DoResset();
                });
        }
        else
        {
            // On a miss the piece slides aside, a life is lost, and if lives remain it slides back
            // after half a second and clicks resume.
            RightChessPieces[value].transform.DOLocalMoveX(-4.25f, 0.5f).OnComplete(() =>
            {
                sManager.Play(badFXClip);
                if (lifeHud.decreaseLifes() <= 0)
                {
                    // With no lives left the game ends as lost and canClick stays false.
                    die(0);
                    return;
                }

                RightChessPieces[value].transform.DOLocalMoveX(-1.768317f, 0.5f).SetDelay(0.5f).OnComplete(() =>
                {
                    canClick = true;
                });
            });

            // The missed row's piece and word stay unclickable until the next match calls
            // DoResset.
            RightChessPieces[value].GetComponent<BoxCollider2D>().enabled = false;
            RightWordsSequence[value].GetComponent<BoxCollider2D>().enabled = false;
            Debug.Log("Bad!");
        }
    }
    
    /// <summary>
    /// Re-enables right word colliders on every row and right piece colliders on rows not yet
    /// matched.
    /// </summary>
    void DoResset()
    {
        for (int i = 0; i < RightChessPieces.Length; i++)
        {
            if (!UsedPieces.Contains(RightChessPieces[i].gameObject))
            {
                RightChessPieces[i].GetComponent<BoxCollider2D>().enabled = true;
            }
            RightWordsSequence[i].GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    /// <summary>
    /// Reached only after the last row of the final round; die(1) ends the game as won.
    /// </summary>
    void DoEndGame()
    {
        canClick = false;
        Debug.Log("END GAME GOOD!");
        die(1);
    }
}
