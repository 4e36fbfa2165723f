using UnityEngine;
using UnityEngine.Events;

namespace EduUtils.Interface
{
    /// <summary>
    /// Base of every mini-game script: one game runs in its own scene and ends through die.
    /// </summary>
    public class MainGameScript : MonoBehaviour
    {
        /// <summary>
        /// Raised when a game is over, with its result (1 won, 0 lost). The host of the games
        /// subscribes to it to learn how a game ended.
        /// </summary>
        public static event UnityAction<int> GameOver;

        /// <summary>
        /// Ends the game: logs the result and hands it to the host through GameOver.
        /// </summary>
        /// <param name="result">1 when the game is won, 0 when it is lost.</param>
        public void die(int result)
        {
            Debug.Log(name + ": game over, result " + result);
            if (GameOver != null)
            {
                GameOver(result);
            }
        }
    }

    /// <summary>
    /// Shows the lives left: one direct child per life, set in the scene; a lost life's child is
    /// hidden.
    /// </summary>
    public class LifeHUD : MonoBehaviour
    {
        /// <summary>
        /// Loses one life: hides the last child still shown.
        /// </summary>
        /// <returns>How many lives are left (never below 0).</returns>
        public int decreaseLifes()
        {
            int left = 0;
            GameObject last = null;
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject life = transform.GetChild(i).gameObject;
                if (life.activeSelf)
                {
                    left++;
                    last = life;
                }
            }
            if (last != null)
            {
                last.SetActive(false);
                left--;
            }
            return left;
        }
    }
}
