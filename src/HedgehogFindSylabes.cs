/*
 * Runs one round of a grid puzzle in which a hedgehog walks from cell to cell by itself while the
 * player places and turns arrows on empty cells to steer it. Start hooks a click handler onto
 * every cell, aims the hedgehog at cells[0] and calls PutQ, which draws or restores the syllable
 * and starts the walk. MoveHedgehog tweens to the target cell. On arrival it either finishes the
 * round at a matching apple, or removes a wrong apple or passes an empty cell, then calls
 * SelectNextCell and itself again. A listener assigns the shared fields before Start, and events
 * report sounds, the chosen syllable indices and completion back to it.
 */
using UnityEngine;
using EduUtils.Events;
using EduUtils.Visual;
using EduUtils.GameUtil;
using DG.Tweening;

public class HedgehogFindSylabes : MonoBehaviour {

    /// <summary>
    /// Particle effect spawned at the syllable after the matching apple has moved into it; its done
    /// event ends the round.
    /// </summary>
    public ParticleSystemCleaner goodEffectPrefab;

    public Transform hedgehogTransform;
    /// <summary>
    /// Instantiated as a child of a clicked cell; SelectNextCell reads its z rotation to choose the
    /// first direction to try.
    /// </summary>
    public GameObject arrowPrefab;

    /// <summary>
    /// Each cell gets a click handler in Start, and cells[0] is the first cell the hedgehog walks
    /// to.
    /// </summary>
    public HedgehogCellController[] cells;

    /// <summary>
    /// Two levels of sequence: each child is a syllable that is itself an ObjectSequence of
    /// variants, and PutQ selects one of each.
    /// </summary>
    public ObjectSequence word;

    /// <summary>
    /// Gates arrow edits; PutQ sets it and reaching the matching apple clears it.
    /// </summary>
    public bool canClick;

    [HideInInspector]
    public Randomizer rndSylabe;
    [HideInInspector]
    public int lastSylabeIndex = -1;
    [HideInInspector]
    public int goodSylabeIndex;
    [HideInInspector]
    public int goodSylabeSequenceIndex;

    /// <summary>
    /// Cell the hedgehog is tweening toward, and after arrival the cell it stands on until
    /// SelectNextCell replaces it.
    /// </summary>
    private HedgehogCellController hedgehogNextCell;
    /// <summary>
    /// Last move direction as SelectNextCell sets it: 0 right, 1 up, 2 left, 3 down; used first
    /// when a cell has no arrow.
    /// </summary>
    private int hedgehogOrientation;

    /// <summary>
    /// Tween duration in seconds for one cell, so a larger value makes the hedgehog slower.
    /// </summary>
    public float hedgehogMoveSpeed = 0.5f;

    public event UnityEngine.Events.UnityAction<int, int> LevelDone;
    /// <summary>
    /// Argument 0 is a wrong apple, 1 the matching apple, 2 an accepted cell click.
    /// </summary>
    public event UnityEngine.Events.UnityAction<int> DoSound;

    /// <summary>
    /// Carries the newly drawn syllable and variant, or (-1, -1) once the round is won.
    /// </summary>
    public event UnityEngine.Events.UnityAction<int, int> UpdateSylabeIndex;

    void Start () {
        foreach (HedgehogCellController cell in cells) {
            // Every cell gets its own MouseEventSystem, so CellClicked receives that cell's
            // GameObject as target.
            cell.gameObject.AddComponent<MouseEventSystem>().MouseEvent += CellClicked;
        }

        // Must be set before PutQ, because MoveHedgehog reads it straight away.
        hedgehogNextCell = cells[0];

        PutQ();
    }

    /// <summary>
    /// On a release while clicks are allowed, adds an arrow at zero rotation or turns the existing
    /// one by 90 degrees. The sequence is none, 0, 90, 180, 270, then removed on the fourth turn.
    /// </summary>
    private void CellClicked (GameObject target, MouseEventType type) {
        if (type == MouseEventType.onMouseUp && canClick) {
            HedgehogCellController cell = target.GetComponent<HedgehogCellController>();
            // Cells holding an apple never take an arrow, and a click on one plays no sound.
            if (cell.appleSequence != null) {
                return;
            }

            // Sound 2 plays for every accepted click, whether it adds, turns or removes an arrow.
            if (DoSound != null) {
                DoSound(2);
            }

            if (cell.arrow == null) {
                GameObject arrow = Instantiate (arrowPrefab, target.transform.position, Quaternion.identity);
                arrow.transform.parent = target.transform;
                cell.arrow = arrow.transform;
            } else {
                cell.arrow.Rotate(new Vector3(0f, 0f, 90f));

                // Euler angles are normalised to 0..360, so after four turns the value reads about 0
                // or about 360; within a degree of either counts as a full turn.
                if (cell.arrow.eulerAngles.z <= 1f || cell.arrow.eulerAngles.z >= 359f) {
                    Destroy(cell.arrow.gameObject);

                    cell.arrow = null;
                }
            }
        }
    }

    private void PutQ() {
        if (goodSylabeIndex == -1) {
            // The loop stops only when the draw differs from lastSylabeIndex. With lastSylabeIndex
            // at -1, the first draw is always accepted.
            do {
                goodSylabeIndex = rndSylabe.getRandom(false);
            } while(goodSylabeIndex == lastSylabeIndex);

            lastSylabeIndex = goodSylabeIndex;

            word.setCurrentChildIndex(goodSylabeIndex);

            ObjectSequence sylabe = word.CurrentChild.GetComponent<ObjectSequence>();

            // Integer Random.Range excludes the upper bound, so with 3 variants the result is 0, 1
            // or 2.
            goodSylabeSequenceIndex = Random.Range (0, sylabe.children.Length);
            sylabe.setCurrentChildIndex(goodSylabeSequenceIndex);

            // Reporting the pair lets the listener pass it back into a rebuilt level, so the same
            // question appears again.
            if (UpdateSylabeIndex != null) {
                UpdateSylabeIndex(goodSylabeIndex, goodSylabeSequenceIndex);
            }
        } else {
            // Restore path: the stored indices are reused without drawing and without raising
            // UpdateSylabeIndex.
            word.setCurrentChildIndex(goodSylabeIndex);

            ObjectSequence sylabe = word.CurrentChild.GetComponent<ObjectSequence>();

            sylabe.setCurrentChildIndex(goodSylabeSequenceIndex);
        }

        MoveHedgehog();

        canClick = true;
    }

    /// <summary>
    /// The completion callback decides what follows. Only a matching apple stops the walk; every
    /// other arrival selects the next cell and calls MoveHedgehog again.
    /// </summary>
    private void MoveHedgehog () {

        hedgehogTransform.LookAt2D(hedgehogNextCell.transform.position);

        hedgehogTransform.DOMove(hedgehogNextCell.transform.position, hedgehogMoveSpeed).SetEase(Ease.Linear).OnComplete(delegate () {
            if (hedgehogNextCell.appleSequence != null) {
                // Matching is by GameObject name: the apple's current child must share its name
                // with the current syllable.
                if (word.CurrentChild.name == hedgehogNextCell.appleSequence.CurrentChild.name) {

                    // Arrow edits stay blocked from here on; only PutQ sets canClick back to true.
                    canClick = false;

                    Debug.Log ("GOOD APPLE");
                    // The apple is reparented under the first child of the shown variant, then
                    // scaled to half and moved to that child's origin over one second.
                    Transform sylabeTransform = word.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.transform;
                    GameObject sylabeHider = sylabeTransform.GetChild(0).gameObject;
                    hedgehogNextCell.appleSequence.transform.parent = sylabeHider.transform;
                    hedgehogNextCell.appleSequence.transform.DOScale(Vector3.one * 0.5f, 1f).SetEase(Ease.Linear);
                    hedgehogNextCell.appleSequence.transform.DOLocalMove(Vector3.zero, 1f).SetEase(Ease.Linear).OnComplete(delegate() {
                        // The apple is a child of sylabeHider by now, so destroying the hider also
                        // removes it. The particle effect then ends the round through
                        // GoodEffectDone.
                        Destroy(sylabeHider);

                        Destroy(hedgehogNextCell.appleSequence.gameObject);

                        if (DoSound != null) {
                            DoSound(1);
                        }

                        Instantiate (goodEffectPrefab, sylabeTransform.position, Quaternion.identity).ParticleSystemDone += GoodEffectDone;
                    });
                } else {
                    // A wrong apple is removed and reported as sound 0, and the walk goes on from
                    // this cell.
                    Destroy(hedgehogNextCell.appleSequence.gameObject);

                    Debug.Log ("BAD APPLE");

                    if (DoSound != null) {
                        DoSound(0);
                    }

                    SelectNextCell ();

                    MoveHedgehog ();
                }
            } else {
                SelectNextCell ();

                MoveHedgehog ();
            }
        });
    }

    /// <summary>
    /// Clears the stored pair with (-1, -1) so the next level draws a fresh syllable, then reports
    /// the win together with the syllable just used.
    /// </summary>
    private void GoodEffectDone (ParticleSystemEvent target) {
        if (UpdateSylabeIndex != null) {
            UpdateSylabeIndex(-1, -1);
        }

        Debug.Log ("CHANGE LEVEL");
        if (LevelDone != null) {
            LevelDone (1, lastSylabeIndex);
        }
    }

    /// <summary>
    /// An arrow fixes the first direction tried: about 0 degrees tries right, about 90 up, about
    /// 180 left, and any other angle down. Without an arrow, the current orientation is tried
    /// first. A missing neighbour passes on to the next direction in the cycle right, up, left,
    /// down. If no neighbour exists at all, hedgehogNextCell stays unchanged.
    /// </summary>
    private void SelectNextCell () {
        if (hedgehogNextCell.arrow != null) {
            // Zero rotation is the state a newly placed arrow has.
            if (hedgehogNextCell.arrow.eulerAngles.z == 0f) {
                if (hedgehogNextCell.rightCell != null) {
                    hedgehogNextCell = hedgehogNextCell.rightCell;

                    hedgehogOrientation = 0;
                } else if (hedgehogNextCell.upCell != null) {
                    hedgehogNextCell = hedgehogNextCell.upCell;

                    hedgehogOrientation = 1;
                } else if (hedgehogNextCell.leftCell != null) {
                    hedgehogNextCell = hedgehogNextCell.leftCell;

                    hedgehogOrientation = 2;
                } else if (hedgehogNextCell.downCell != null) {
                    hedgehogNextCell = hedgehogNextCell.downCell;

                    hedgehogOrientation = 3;
                }
            } else if (hedgehogNextCell.arrow.eulerAngles.z >= 89f && hedgehogNextCell.arrow.eulerAngles.z <= 91f) {
                if (hedgehogNextCell.upCell != null) {
                    hedgehogNextCell = hedgehogNextCell.upCell;

                    hedgehogOrientation = 1;
                } else if (hedgehogNextCell.leftCell != null) {
                    hedgehogNextCell = hedgehogNextCell.leftCell;

                    hedgehogOrientation = 2;
                } else if (hedgehogNextCell.downCell != null) {
                    hedgehogNextCell = hedgehogNextCell.downCell;

                    hedgehogOrientation = 3;
                } else if (hedgehogNextCell.rightCell != null) {
                    hedgehogNextCell = hedgehogNextCell.rightCell;

                    hedgehogOrientation = 0;
                }
            } else if (hedgehogNextCell.arrow.eulerAngles.z >= 179f && hedgehogNextCell.arrow.eulerAngles.z <= 181f) {
                if (hedgehogNextCell.leftCell != null) {
                    hedgehogNextCell = hedgehogNextCell.leftCell;

                    hedgehogOrientation = 2;
                } else if (hedgehogNextCell.downCell != null) {
                    hedgehogNextCell = hedgehogNextCell.downCell;

                    hedgehogOrientation = 3;
                } else if (hedgehogNextCell.rightCell != null) {
                    hedgehogNextCell = hedgehogNextCell.rightCell;

                    hedgehogOrientation = 0;
                } else if (hedgehogNextCell.upCell != null) {
                    hedgehogNextCell = hedgehogNextCell.upCell;

                    hedgehogOrientation = 1;
                }
            } else if (hedgehogNextCell.downCell != null) {
                hedgehogNextCell = hedgehogNextCell.downCell;

                hedgehogOrientation = 3;
            } else if (hedgehogNextCell.rightCell != null) {
                hedgehogNextCell = hedgehogNextCell.rightCell;

                hedgehogOrientation = 0;
            } else if (hedgehogNextCell.upCell != null) {
                hedgehogNextCell = hedgehogNextCell.upCell;

                hedgehogOrientation = 1;
            } else if (hedgehogNextCell.leftCell != null) {
                hedgehogNextCell = hedgehogNextCell.leftCell;

                hedgehogOrientation = 2;
            }
        } else if (hedgehogOrientation == 0) {
            if (hedgehogNextCell.rightCell != null) {
                hedgehogNextCell = hedgehogNextCell.rightCell;

                hedgehogOrientation = 0;
            } else if (hedgehogNextCell.upCell != null) {
                hedgehogNextCell = hedgehogNextCell.upCell;

                hedgehogOrientation = 1;
            } else if (hedgehogNextCell.leftCell != null) {
                hedgehogNextCell = hedgehogNextCell.leftCell;

                hedgehogOrientation = 2;
            } else if (hedgehogNextCell.downCell != null) {
                hedgehogNextCell = hedgehogNextCell.downCell;
                
                hedgehogOrientation = 3;
            }
        } else if (hedgehogOrientation == 1) {
            if (hedgehogNextCell.upCell != null) {
                hedgehogNextCell = hedgehogNextCell.upCell;

                hedgehogOrientation = 1;
            } else if (hedgehogNextCell.leftCell != null) {
                hedgehogNextCell = hedgehogNextCell.leftCell;

                hedgehogOrientation = 2;
            } else if (hedgehogNextCell.downCell != null) {
                hedgehogNextCell = hedgehogNextCell.downCell;

                hedgehogOrientation = 3;
            } else if (hedgehogNextCell.rightCell != null) {
                hedgehogNextCell = hedgehogNextCell.rightCell;

                hedgehogOrientation = 0;
            }
        } else if (hedgehogOrientation == 2) {
            if (hedgehogNextCell.leftCell != null) {
                hedgehogNextCell = hedgehogNextCell.leftCell;

                hedgehogOrientation = 2;
            } else if (hedgehogNextCell.downCell != null) {
                hedgehogNextCell = hedgehogNextCell.downCell;

                hedgehogOrientation = 3;
            } else if (hedgehogNextCell.rightCell != null) {
                hedgehogNextCell = hedgehogNextCell.rightCell;

                hedgehogOrientation = 0;
            } else if (hedgehogNextCell.upCell != null) {
                hedgehogNextCell = hedgehogNextCell.upCell;

                hedgehogOrientation = 1;
            }
        } else {
            if (hedgehogNextCell.downCell != null) {
                hedgehogNextCell = hedgehogNextCell.downCell;

                hedgehogOrientation = 3;
            } else if (hedgehogNextCell.rightCell != null) {
                hedgehogNextCell = hedgehogNextCell.rightCell;

                hedgehogOrientation = 0;
            } else if (hedgehogNextCell.upCell != null) {
                hedgehogNextCell = hedgehogNextCell.upCell;

                hedgehogOrientation = 1;
            } else if (hedgehogNextCell.leftCell != null) {
                hedgehogNextCell = hedgehogNextCell.leftCell;

                hedgehogOrientation = 2;
            }
        }
    }
}
