/*
 * Asset holding the product ID that AppController purchases and checks for premium.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MetaDef", menuName = "WallClean/New Meta Game Def")]
public class MetaDef : ScriptableObject
{
    [Header("IAP")] 
    public string premiumIapId;
}
