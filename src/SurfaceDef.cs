/*
 * Surface asset holding sprites, a background prefab, a title and a list of sticker definitions.
 * AppController looks for surfaces in each level's newSurfaces list to decide when they unlock.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SurfaceDef", menuName = "WallClean/New SurfaceDef")]
public class SurfaceDef : ScriptableObject
{
    private string displayId;

    public Sprite surfaceSprite;
    public Sprite dirtSprite;
    public Background bgPrefab;
    public Sprite thumbSprite;
    public string title;

    public List<StickerDefScript> stickers;

    public string GetName()
    {
        return title;
    }
}
