using UnityEngine;

/// <summary>
/// 2D turning of a Transform (global namespace, so every script sees it).
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// Turns the transform about z so that its x axis points at target.
    /// </summary>
    public static void LookAt2D(this Transform transform, Vector3 target)
    {
        Vector3 direction = target - transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    /// <summary>
    /// Turns the transform about z so that its x axis points at target's position.
    /// </summary>
    public static void LookAt2D(this Transform transform, Transform target)
    {
        transform.LookAt2D(target.position);
    }
}
