/*
 * Forwards level state changes to the background Animator as the reset, CleanLevel and CleanWall
 * triggers.
 */
using UnityEngine;

public class Background : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public void Reset()
    {

        animator.SetTrigger("reset");
    }

    public void LevelCleaned()
    {
        animator.SetTrigger("CleanLevel");
    }

    public void WallCleaned()
    {

        animator.SetTrigger("CleanWall");
    }


}
