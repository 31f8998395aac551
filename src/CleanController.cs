/*
 * Holds the surfaces of the current level and fans brush cleaning out to all of them, summing the
 * pixels each one cleans.
 */
using UnityEngine;

public class CleanController : MonoBehaviour
{
    public CleanableSurface[] toClean;
    public Transform ground;


    public void Start()
    {
        
    }

    /// <summary>
    /// Replaces the surface set and rebuilds each surface's dirt mask.
    /// </summary>
    public void Reset(params CleanableSurface[] toClean)
    {
        this.toClean = toClean;

        foreach(var clean in toClean)
        {
            clean.Recreate();
        }
    }

    public bool CleanablePosition(Vector3 pos, float width, float height){
        foreach(var clean in toClean)
        {
            if(clean.Contains(pos, width, height))
            {
               return true;
            }
        }

        return false;
    }

    public int CleanAt(Vector3 pos, int width, int height)
    {
        int cleanCount = 0;

        foreach(var clean in toClean)
        {
            cleanCount += clean.TryCleanPos(pos, width, height);
            // Checked after every stamp so a surface raises its cleaned event as soon as it
            // crosses the threshold.
            clean.CheckCleaned();
        }

        return cleanCount;
    }
}
