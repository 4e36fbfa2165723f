using System.Collections.Generic;
using UnityEngine;
using EduUtils.Visual;

/// <summary>
/// A hex cell of the trap game with its place in the grid and links to the cells next to it,
/// set in the scene.
/// </summary>
public class CellController : MonoBehaviour
{
    /// <summary>
    /// The cell's column (x) and row (y) in the grid.
    /// </summary>
    public GridPoint position = new GridPoint();

    /// <summary>
    /// The cells next to this one.
    /// </summary>
    public List<ObjectSequence> neighbours = new List<ObjectSequence>();
}
