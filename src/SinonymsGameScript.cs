/*
 * Runs a pairing game on product cards whose word sequences are laid out in pairs, so frames 2k
 * and 2k+1 belong together. DoStart moves the products to random slots, puts two such pairs on
 * four distinct products and fills the rest with even frames that match neither pair. Clicks
 * select two products. A matching pair slides together, turns into a salad sent to the hippo head,
 * and RessetHead counts it. After two pairs DoNext restores the products and starts another round,
 * until ToAsk rounds are done and the game is won; a wrong pair costs a life.
 */
using UnityEngine;
using System.Collections;
using EduUtils.GameUtil;
using EduUtils.Events;
using DG.Tweening;
using EduUtils.Visual;
using System.Collections.Generic;
using EduUtils.Interface;using EduUtils.Sound;

public class SinonymsGameScript : MainGameScript {

    public LifeHUD lifeHud;

    public AudioClip ClickFX;
    public AudioClip GoodFX;
    public AudioClip BadFX;

    public GameObject[] Products;
    public GameObject[] Positions;
    public GameObject Saladd;

    public GameObject HipoHeadPosition;
    public ParticleSystemCleaner StarsFX;
    public ObjectSequence HipoHead;

    /// <summary>
    /// Word sequence under each product, in the same order as Products.
    /// </summary>
    private ObjectSequence[] ProductsWords;

    private Randomizer ProductIndexRandom;
    private Randomizer BadProductIndexRandom;
    private Randomizer PositionRandom;
    private int posIndex;
    /// <summary>
    /// Frame range for decoy words; pair starts are drawn from min/2 up to below max/2, then
    /// doubled.
    /// </summary>
    public int min, max;
    private int number;

    /// <summary>
    /// Products picked in the current attempt: 1 after the first pick, 2 after the second.
    /// </summary>
    public int index;

    /// <summary>
    /// Four distinct products that hold this round's two pairs.
    /// </summary>
    private List<int> GoodIndexes = new List<int>();

    /// <summary>
    /// Pair starts already shown in earlier rounds.
    /// </summary>
    private List<int> UsedNumbers = new List<int>();
    private List<int> GoodNumbers = new List<int>();

    private Vector3[] ProductsPositions;
    private float[] ProductScaleIndex;

    /// <summary>
    /// Product picked first, or -1 when nothing is picked.
    /// </summary>
    public int lastTargetIndex = -1;

    /// <summary>
    /// Tells RessetHead whether the last check was a match.
    /// </summary>
    bool good;

    public bool canClick;

    [ReadOnly]
    public int Asked;
    public int ToAsk;

    private int stepIndex;

    private SoundManager sManager;
    private SoundClip clickFXClip;
    private SoundClip goodFXClip;
    private SoundClip badFXClip;

    private int firstIndex;
    private int secondIndex;
    private int firsTargetIndex;
    private int secondTargetIndex;
    /// <summary>
    /// Pairs found in this round; two finish it.
    /// </summary>
    private int stageIndex;

    void Start() {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        clickFXClip = sManager.addSound(ClickFX, "SFX");
        goodFXClip = sManager.addSound(GoodFX, "SFX");
        badFXClip = sManager.addSound(BadFX, "SFX");

        foreach (GameObject product in Products) {
            product.GetOrAddComponent<MouseEventSystem>().MouseEvent += ProductHasClicked;
        }

        ProductIndexRandom = new Randomizer(0, Products.Length - 1, true);
        PositionRandom = new Randomizer(0, Products.Length - 1, true);
        BadProductIndexRandom = new Randomizer(min, max, true);

        // Original world positions and x scales, restored by DoNext and DoStart after each round
        // hides the products.
        ProductsPositions = new Vector3[Products.Length];
        ProductScaleIndex = new float[Products.Length];
        ProductsWords = new ObjectSequence[Products.Length];
        for (int i = 0; i < Products.Length; i++) {
            ProductsPositions[i] = Products[i].transform.position;
            ProductScaleIndex[i] = Products[i].transform.localScale.x;
            ProductsWords[i] = Products[i].transform.GetComponentInChildren<ObjectSequence>();
        }

        DoStart();
    }

    void DoStart() {
        GoodNumbers.Clear();

        for (int i = 0; i < Products.Length; i++) {
            // Each product is moved to a slot drawn by PositionRandom.
            posIndex = PositionRandom.getRandom();
            Products[i].transform.localPosition = Positions[posIndex].transform.localPosition;
        }

        for (int i = 0; i < 2; i++) {
            // Pairs are not repeated across rounds until every even start has been used; then only
            // this round's pick stays barred, so the loop always finds one.
            if (UsedNumbers.Count >= max / 2 - min / 2) {
                UsedNumbers.Clear();
                UsedNumbers.AddRange(GoodNumbers);
            }
            do {
                // Integer Random.Range excludes the upper bound, so with min 0 and max 20 the
                // start is one of 0, 2, ... 18, giving 10 pairs.
                number = (Random.Range(min / 2, max / 2)) * 2;
            } while (UsedNumbers.Contains(number));

            UsedNumbers.Add(number);
            // GoodNumbers keeps only this round's two starts.
            GoodNumbers.Add(number);
        }

        int randomIndex = 0;
        // Picks four different products for the pair words.
        for (int i = 0; i < 4; i++) {
            do {
                randomIndex = ProductIndexRandom.getRandom();
            } while (GoodIndexes.Contains(randomIndex));

            GoodIndexes.Add(randomIndex);
        }

        // The first two products get the even word of the first pair and its partner, and the last
        // two do the same for the second pair.
        ProductsWords[GoodIndexes[0]].setCurrentChildIndex(GoodNumbers[0]);
        ProductsWords[GoodIndexes[1]].setCurrentChildIndex(GoodNumbers[0] + 1);
        ProductsWords[GoodIndexes[2]].setCurrentChildIndex(GoodNumbers[1]);
        ProductsWords[GoodIndexes[3]].setCurrentChildIndex(GoodNumbers[1] + 1);

        foreach (int num in UsedNumbers) {
            Debug.Log(num);
        }

        // Every other product gets an even frame from min to max outside both pairs. Because all
        // decoys are even, two decoys never match, and a decoy never matches a planted word, since
        // an even frame n pairs only with n+1.
        for (int i = 0; i < ProductsWords.Length; i++) {
            if (!GoodIndexes.Contains(i)) {
                int badindex = 0;
                do {
                    badindex = BadProductIndexRandom.getRandom();
                } while (badindex % 2 != 0 || badindex == GoodNumbers[0] || badindex == GoodNumbers[0] + 1 || badindex == GoodNumbers[1] || badindex == GoodNumbers[1] + 1);

                ProductsWords[i].setCurrentChildIndex(badindex);
            }

            // Scales each product back up from zero, where the previous round left it.
            Products[i].transform.DOScale(ProductScaleIndex[i], 0.5f);
        }

        canClick = true;

        stageIndex = 0;
    }

    void ProductHasClicked(GameObject target, MouseEventType type) {

        if (type == MouseEventType.Clicked && canClick) {
            int productIndex = System.Array.IndexOf(Products, target);
            Debug.Log(productIndex);
            // Clicking the picked product again undoes the pick and resets the attempt.
            if (lastTargetIndex == productIndex) {
                sManager.Play(clickFXClip);
                Debug.Log("Entered");
                target.GetComponent<SpriteRenderer>().DOFade(1, 0.2f);

                firstIndex = 0;
                secondIndex = 0;
                firsTargetIndex = 0;
                secondTargetIndex = 0;
                lastTargetIndex = -1;
                index = 0;
                good = false;
            } else {
                // A different product becomes the pick: a first pick is dimmed and its frame
                // stored, and a second pick triggers the check.
                lastTargetIndex = productIndex;
                sManager.Play(clickFXClip);
                index++;

                good = true;

                if (index < 2) {
                    target.GetComponent<SpriteRenderer>().DOFade(.8f, .2f);
                    firstIndex = (int)Products[productIndex].GetComponentInChildren<ObjectSequence>().CurrentChildIndex;
                    firsTargetIndex = productIndex;
                } else {
                    secondIndex = (int)Products[productIndex].GetComponentInChildren<ObjectSequence>().CurrentChildIndex;
                    secondTargetIndex = productIndex;
                    lastTargetIndex = -1;


                    // A match needs the smaller frame to be even and the two frames to be next to
                    // each other: 6 and 7 match, 7 and 8 do not.
                    if (Mathf.Min(firstIndex, secondIndex) % 2 == 0 && (firstIndex == secondIndex - 1 || firstIndex == secondIndex + 1)) {
                        // Clicks stay off until RessetHead finishes the blinking.
                        canClick = false;
                        Debug.Log("Good!");

                        Products[productIndex].transform.GetChild(0).DOScale(0, 0.1f);
                        Products[firsTargetIndex].transform.GetChild(0).DOScale(0, 0.1f);

                        // The first product slides onto the second; then both are hidden and a
                        // salad flies from there to the hippo head before RessetHead runs.
                        Products[firsTargetIndex].transform.DOMove(Products[secondTargetIndex].transform.position, 0.5f).OnComplete(() => {
                            Instantiate(StarsFX, Products[firsTargetIndex].transform.position, Quaternion.identity);
                            sManager.Play(goodFXClip);
                            GameObject salad = Instantiate(Saladd, Products[firsTargetIndex].transform.position, Quaternion.identity);
                            Products[firsTargetIndex].transform.DOScale(0, 0);
                            Products[secondTargetIndex].transform.DOScale(0, 0);
                            salad.transform.DOMove(HipoHeadPosition.transform.position, 0.5f).OnComplete(() => {
                                Destroy(salad);
                                StartCoroutine(RessetHead());
                            });
                        });

                    } else {
                        index = 0;

                        // A miss clears all dimming and restores colliders before taking a life.
                        for (int j = 0; j < Products.Length; j++) {
                            Products[j].GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
                            Products[j].GetComponent<PolygonCollider2D>().enabled = true;
                        }

                        good = false;

                        sManager.Play(badFXClip);
                        if (lifeHud.decreaseLifes() <= 0) {
                            die(0); 
                            return;
                        }

                        // Frame 2 of the head shows for one second, then RessetHead sets frame 0.
                        HipoHead.setCurrentChildIndex(2);
                        Debug.Log("Bad!");

                        StartCoroutine(RessetHead());
                    }
                }
            }
        }
    }

    IEnumerator RessetHead() {
        // For a match, the head alternates frames 1 and 0 five times, about two seconds, before
        // clicks are allowed again; after the second pair all products are hidden and DoNext
        // starts the next round.
        if (good) {
            stageIndex++;
            if (stageIndex >= 2) {
                for (int i = 0; i < Products.Length; i++) {
                    Products[i].transform.DOScale(0, 0);
                }
            }

            for (int j = 0; j < 5; j++) {
                HipoHead.setCurrentChildIndex(1);
                yield return new WaitForSeconds(0.2f);
                HipoHead.setCurrentChildIndex(0);
                yield return new WaitForSeconds(0.2f);
            }

            index = 0;
            canClick = true;

            if (stageIndex >= 2) {
                DoNext();
            }

        } else {
            yield return new WaitForSeconds(1f);
            HipoHead.setCurrentChildIndex(0);
        }
    }


    void DoNext() {
        // Puts every product back at its starting place, opaque, clickable and with its word
        // shown; DoStart then rescales them.
        for (int i = 0; i < Products.Length; i++) {
            Products[i].transform.position = ProductsPositions[i];
            Products[i].GetComponent<SpriteRenderer>().DOFade(1, 0);
            Products[i].GetComponent<PolygonCollider2D>().enabled = true;

            Products[i].transform.GetChild(0).DOScale(1, 0.1f);
        }

        GoodIndexes.Clear();
        Asked++;
        stepIndex++;
        // After ToAsk rounds the game ends as won one second later; otherwise a new round starts
        // after one second.
        if (Asked >= ToAsk) {
            Invoke("DoEnd", 1);
        } else {
            Invoke("DoStart", 1);
        }
    }

    void DoEnd() {
        canClick = false;
        Debug.Log("END GAME GOOD!");
        die(1);
    }
}
