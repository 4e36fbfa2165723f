/*
 * Destroys its pentagon once it falls below y = -6.5, first telling the level script to count one
 * good pentagon fewer.
 */
using UnityEngine;
using EduUtils.Interface;
using EduUtils.Events;
using EduUtils.Sound;
using EduUtils.Visual;
using EduUtils.MathUtil;

public class PentagonController : MonoBehaviour
{
    public ShootPentagons mainScript;

    void Update()
    {
        if (transform.position.y < -6.5f)
        {
            mainScript.RemoveGoodPentagons();
				Destroy(gameObject);
				return;
        }
    }

}
