/*
 * Holds inspector-set links to the four neighbouring cells, plus an apple sequence and an arrow
 * transform; it has no logic.
 */
using UnityEngine;
using EduUtils.Visual;

public class HedgehogCellController : MonoBehaviour
{
    public HedgehogCellController rightCell;
    public HedgehogCellController upCell;

    public HedgehogCellController leftCell;
    public HedgehogCellController downCell;

    public ObjectSequence appleSequence;

    public Transform arrow;
}
