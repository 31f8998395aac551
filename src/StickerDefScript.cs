/*
 * Sticker asset giving the currency granted when it is cleaned, its sprite and its rarity. Its ID
 * is the sprite name, which AppController stores to track found stickers.
 */
using UnityEngine;
using System;
using OHM.UnityToolkit;

[CreateAssetMenu(fileName = "StickerDef", menuName = "WallClean/New StickerDef")]
public class StickerDefScript : ScriptableObject
{
    public int rewards;
    public Sprite sprite;

    public Rarity rarity;

    public string ID { get { return sprite.name; } }
}

[Serializable]
public class StickerDefPoolElem : RandomPoolElement<StickerDefScript>
{
}
