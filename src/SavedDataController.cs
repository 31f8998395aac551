/*
 * Binds the toolkit save controller to SavedData and adds nothing to the initial data.
 */
using UnityEngine;
using OHM.UnityToolkit;

public class SavedDataController : OHM.UnityToolkit.SavedDataController<SavedData>
{
    protected override void FillInitialData(SavedData initialData)
    {
    }
}
