/*
 * Declares a component with no members or behavior.
 */
using UnityEngine;
using OHM.UnityToolkit;
using OHM.UnityToolkit.Achievements;
using OHM.UnityToolkit.Inventory;

public class FacebookController : MonoBehaviour
{
}
