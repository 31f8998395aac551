/*
 * Tracks which pixels of a dirt sprite have been cleaned and shows them through a SpriteMask. The
 * state is kept twice: a BitArray for queries and a Color32 array copied into an Alpha8 texture
 * whose sprite feeds the mask, with dirty pixels opaque and cleaned ones transparent. Recreate,
 * usually called through Setup, must run before any query because it sizes both arrays from the
 * dirt texture. TryCleanPos stamps a brush and updates CleanRatio, and CheckCleaned turns a ratio
 * at or above fullCleanPercent into a one-time cleaned event.
 */
using System.Collections;
using OHM.UnityToolkit;
using UnityEngine;
using UnityEngine.Events;
using Random = System.Random;

public class CleanableSurface : MonoBehaviour
{
    public bool Cleaned{ get; set; }

    [SerializeField]
    private FX cleanedFx;

    [SerializeField]
    public SpriteRenderer spriteRenderer;

    [SerializeField]
    private SpriteRenderer dirtSprite;


    [SerializeField]
    private SpriteMask mask;

    [SerializeField]
    public Transform bgCont;

    public Background bg;

    public int Width { get; private set; }

    public int Height { get; private set; }

    public float CleanRatio { get; private set; }

    private Texture2D tex;

    private Sprite sprite;

    private BitArray cleanState;
    private Color32[] pixels;

    private Color DirtyColor = Color.white;
    private Color CleanedColor = new Color();
    /// <summary>
    /// Alpha8 textures keep only alpha, so dirty and cleaned colours differ just in alpha 255
    /// versus 0.
    /// </summary>
    private Color32 DirtyColor32 = new Color32(255, 255, 255, 255);
    private Color32 CleanedColor32 = new Color32(255, 255, 255, 0);

    private float fullCleanPercent;
    public UnityEvent onCleaned;
    private int pixelsCount;
    private int cleanPixelsCount;

    public SurfaceDef Def { get; private set; }

    public void Start()
    {
    }

    [ContextMenu("Recreate")]
    public void Recreate()
    {
        Width = dirtSprite.sprite.texture.width;
        Height = dirtSprite.sprite.texture.height;
        var total = Width * Height;

        // Textures and sprites created at runtime stay in memory until destroyed, so the previous
        // pair is freed before rebuilding.
        if (tex != null)
        {
            Destroy(tex);
            Destroy(sprite);
        }
        tex = new Texture2D(Width, Height, TextureFormat.Alpha8, false);

        cleanState = new BitArray(total, false);
        pixels = new Color32[total];
        for (int i = 0; i < total; i++)
        {

            pixels[i] = DirtyColor32;
        }

        tex.SetPixels32(pixels);
        tex.Apply();


        // A centre pivot and the dirt sprite's pixels per unit make the mask line up with the dirt
        // sprite.
        sprite = Sprite.Create(tex, new Rect(0, 0, Width, Height), new Vector2(0.5f, 0.5f), dirtSprite.sprite.pixelsPerUnit, 0, SpriteMeshType.FullRect);
        sprite.name = "MaskSprite";
        
        mask.sprite = sprite;


        cleanPixelsCount = 0;
        pixelsCount = tex.width * tex.height;
        UpdateCleanRatio();
    }

    public void Setup(SurfaceDef def, float fullCleanPercent)
    {
        this.fullCleanPercent = fullCleanPercent;
        this.Def = def;

        //Set the sprites
        if (def.surfaceSprite != null)
        {
            spriteRenderer.sprite = def.surfaceSprite;
        }

        if (def.dirtSprite)
        {
            dirtSprite.sprite = def.dirtSprite;
        }

        Recreate();
    }


    private void SetPixelClean(int x, int y, bool cleaned)
    {
        // Row-major index with no bounds check, so callers keep x and y in range. Example: Width
        // 200 puts pixel (3,2) at index 403.
        var index = y * Width + x;
        cleanState[index] = cleaned;
        pixels[index] = cleaned ? CleanedColor32 : DirtyColor32;
    }

    public bool IsPixelClean(int x, int y)
    {
        return cleanState[y * Width + x];
    }

    public bool Contains(Vector3 pos, float width, float height)
    {
        WorldToPixel(pos, out int px, out int py);

        var hw = (int)(width * 0.5f);
        var hh = (int)(height * 0.5f);
        // Box overlap in pixel space using truncated half sizes. Example: width 10 gives hw 5, so
        // a centre at px -5 still counts but -6 does not.
        return (px + hw >= 0 && px - hw < Width && py + hh >= 0 && py - hh < Height);
    }

    public Vector2 PixelToWorldPos(int px, int py)
    {
        // Only the transform's position and the sprite's pixels per unit are used, and pixel
        // (Width/2, Height/2) lands on the transform. Example: Width 200 at 100 units puts px 0
        // one unit to the left.
        var pos=(Vector2)transform.position;
        pos.x -= (Width * 0.5f - px) / sprite.pixelsPerUnit;
        pos.y -= (Height * 0.5f - py) / sprite.pixelsPerUnit;

        return pos;
    }

    public void WorldToPixel(Vector2 world, out int px, out int py)
    {
        world.x -= transform.position.x;
        world.y -= transform.position.y;
        // The int cast truncates toward zero, so points less than one pixel outside the left or
        // bottom edge still map to 0.
        px = (int)(world.x * sprite.pixelsPerUnit + Width * 0.5f);
        py = (int)(world.y * sprite.pixelsPerUnit + Height * 0.5f);
    }

    public int CountDirtyPixelsInZones(int x1, int y1, int x2, int y2)
    {
        // Corners may come in any order; both are clamped to the surface and the upper bound is
        // exclusive. Example: (-5,10) and (3,2) count x 0..2 and y 2..9.
        var lx = Mathf.Clamp(Mathf.Min(x1, x2), 0, Width);
        var ux = Mathf.Clamp(Mathf.Max(x1, x2), 0, Width);

        var ly = Mathf.Clamp(Mathf.Min(y1, y2), 0, Height);
        var uy = Mathf.Clamp(Mathf.Max(y1, y2), 0, Height);
        var dirtyPixels = 0;

        for (int x = lx; x < ux; ++x)
        {
            for (int y = ly; y < uy; ++y)
            {
                if (!IsPixelClean(x, y))
                {
                    dirtyPixels++;
                }
            }
        }

        return dirtyPixels;
    }

    /// <summary>
    /// Scans column by column from x 0, returning the lowest x and then the lowest y; on failure x
    /// and y end past the last pixel.
    /// </summary>
    public bool GetFirstNonEmptyPixel(out int x, out int y)
    {
        y = 0;
        x = 0;
        while (x < Width)
        {
            y = 0;
            while (y < Height)
            {
                if (!IsPixelClean(x, y))
                {
                    return true;
                }
                ++y;
            }
            ++x;
        }

        return false;
    }

    /// <summary>
    /// Starts from a random pixel and walks each axis in a random direction with wrap-around, so
    /// every pixel is visited once and the start pixel itself is checked last. Adding Width or
    /// Height before the modulo makes a step below 0 wrap to the far edge.
    /// </summary>
    public bool GetFirstNonEmptyPixelRandom(Random random, out int foundX, out int foundY)
    {
        foundX = random.MinMax(0, Width-1);
        var sy = random.MinMax(0, Height-1);
        foundY = sy;


        var modX = random.Bool() ? 1 : -1;
        var modY = random.Bool() ? 1 : -1;
       
       
        for (int tx = 0; tx < Width; ++tx)
        {
            foundX = (Width + foundX + modX) % Width;
            foundY = sy;
            for (int ty = 0; ty < Height; ++ty)
            {
                foundY = (Height + foundY +modY) % Height;
                if (!IsPixelClean(foundX, foundY))
                {
                    return true;
                }
                
            }
          
        }

        return false;
    }

    /// <summary>
    /// Checks a square window from s-maxRadius up to but excluding s+maxRadius, clipped to the
    /// surface, and keeps the dirty pixel with the smallest Manhattan distance; on ties the lowest
    /// x, then y, wins. With none found it returns false and leaves the outputs at the start.
    /// </summary>
    public bool FindNearestNonEmptyPixel(int sx, int sy, out int foundX, out int foundY, int maxRadius)
    {
        var bestDistance = float.MaxValue;
        var foundClean = false;

        foundX = sx;
        foundY = sy;
        for (int tx = sx - maxRadius; tx < sx + maxRadius; ++tx)
        {
            if (tx < 0 || tx >= Width)
            {
                continue;
            }
            for (int ty = sy - maxRadius; ty < sy + maxRadius; ++ty)
            {
                if (ty < 0 || ty >= Height)
                {
                    continue;
                }
                if (!IsPixelClean(tx, ty))
                {
                    var td = Mathf.Abs(sx - tx) + Mathf.Abs(sy - ty);
                    if (td < bestDistance)
                    {
                        foundX = tx;
                        foundY = ty;
                        bestDistance = td;
                        foundClean = true;
                    }
                }
            }
        }

        return foundClean;
    }


    /// <summary>
    /// The brush is a circle of radius hh clipped to the hw box. Example: width 10 and height 20
    /// give a radius 10 circle cut to x within 5 of the centre. Only pixels that were dirty are
    /// counted, so repeated passes add nothing.
    /// </summary>
    public int TryCleanPos(Vector3 pos, int width, int height)
    {
        var cleanCount = 0;
        if (Contains(pos, width, height))
        {
            var hw = (int)(width * 0.5f);
            var hh = (int)(height * 0.5f);
            WorldToPixel(pos, out int px, out int py);

            var maxDist = hh * hh;

            for (int ty = py - hh; ty <= py + hh; ++ty)
            {
                if (ty < 0 || ty >= Height)
                {
                    continue;
                }
                for (int tx = px - hw; tx <= px + hw; ++tx)
                {
                    if (tx < 0 || tx >= Width)
                    {
                        continue;
                    }
                    var sqX = (tx - px);
                    var sqY = (ty - py);
                    var dist = sqX * sqX + sqY * sqY;
                    if (dist <= maxDist)
                    {
                        if (!IsPixelClean(tx, ty))
                        {
                            SetPixelClean(tx, ty, true);
                            cleanPixelsCount++;
                            cleanCount++;
                        }
                    }
                }
            }
            tex.SetPixels32(pixels);
            tex.Apply();

            UpdateCleanRatio();
        }
        return cleanCount;
    }
    public bool IsCircleCleaned(Vector3 center, int radius)
    {
        WorldToPixel(center, out int px, out int py);
        var maxDist = radius * radius;
        var hr = radius;
        var count = 0;
        var cleanCount = 0;

        for (int ty = py - hr; ty <= py + hr; ++ty)
        {
            if (ty < 0 || ty >= Height)
            {
                continue;
            }
            for (int tx = px - hr; tx <= px + hr; ++tx)
            {
                if (tx < 0 || tx >= Width)
                {
                    continue;
                }
                var sqX = (tx - px);
                var sqY = (ty - py);
                var dist = sqX * sqX + sqY * sqY;
                if (dist <= maxDist)
                {
                    ++count;
                    if (IsPixelClean(tx, ty))
                    {
                        ++cleanCount;
                    }
                }
            }
        }

        // If the circle lies fully off the surface, count is 0, the division gives NaN and the
        // comparison returns false.
        var ratio = cleanCount / (float)count;

        return ratio >= fullCleanPercent;
    }

    private void UpdateCleanRatio()
    {
        CleanRatio = cleanPixelsCount / (float)pixelsCount;
    }

    public bool FullCleaned()
    {
        return CleanRatio >= fullCleanPercent;
    }

    public void CheckCleaned()
    {
        // Hides the dirt, plays the FX and forces the ratio to 1 before raising onCleaned; the
        // Cleaned flag stops a second run.
        if (!Cleaned && FullCleaned())
        {
            Cleaned = true;
            cleanedFx.PlayInstance(transform, null);
            dirtSprite.gameObject.SetActive(false);
            cleanPixelsCount = pixelsCount;
            CleanRatio = 1f;

            onCleaned.Invoke();
        }
    }
}
