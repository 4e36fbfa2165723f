using System;

/// <summary>
/// A place in a grid: column x, row y.
/// </summary>
[Serializable]
public class GridPoint
{
    /// <summary>
    /// The column.
    /// </summary>
    public int x;

    /// <summary>
    /// The row.
    /// </summary>
    public int y;
}
