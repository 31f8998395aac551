/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using OHM.UnityToolkit;
using UnityEngine;
using UnityEngine.Events;


public class UnlockableBuilding : MonoBehaviour
{
}
