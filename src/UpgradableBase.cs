/*
 * Defines an empty class marked serializable, with no fields or methods.
 */
using System;
using UnityEngine;

/// <summary>
/// Unity serializes only fields of classes that carry this attribute.
/// </summary>
[Serializable]
public class UpgradableBase
{

}
