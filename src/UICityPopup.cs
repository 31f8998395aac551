/*
 * Popup that presents one surface: it swaps in that surface's background, shows its title or a
 * placeholder when locked, and rebuilds one sticker slot per sticker definition. The completion
 * marker shows only when every sticker of the surface has been found. MoveNext walks the flat list
 * of surfaces from all levels, wrapping at both ends, and reopens the popup on the neighbour.
 */
using System.Linq;
using OHM.UnityToolkit;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Pooling;
using UnityEngine;

public class UICityPopup : UIMenu
{
    [SerializeField]
    private RectTransform bgCont;

    [SerializeField]
    private TextWrapper cityName;

    [SerializeField]
    private RectTransform stickersCont;

    [SerializeField]
    private UIStickerSlot stickerSlotPrefab;

    [SerializeField]
    private GameObject lockedFront;

    [SerializeField]
    private UIIncrementableCounter locekdLevel;

    [SerializeField]
    private GameObject completedObj;


    private Background lastBg;

    private SurfaceDef currentSurface;


    public void OpenCity(SurfaceDef surface)
    {
        Show();

        currentSurface = surface;

        // Only one background instance is kept; the previous one is destroyed before the new one
        // is created.
        if (lastBg != null)
        {
            Destroy(lastBg.gameObject);
        }
        lastBg = Instantiate(surface.bgPrefab, bgCont);
        lastBg.transform.localScale = Vector3.one;

        var renderers = lastBg.GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            // Moving the background sprites onto the UI sorting layer, raising their order by 1000
            // and clipping them to a sprite mask lets world-space sprites render inside the popup.
            renderer.sortingLayerName = "UI";
            renderer.sortingOrder += 1000;
            renderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }

        var unlocked = appController.IsSurfaceUnlocked(surface);
        if(unlocked)
        {
            cityName.text = surface.title;
        }
        else
        {
            cityName.text = "????";
        }


        lockedFront.SetActive(!unlocked);
        // The stored unlock level is shown plus one.
        locekdLevel.Init(appController.GetSurfaceUnlockLevel(surface) + 1);

        foreach (Transform obj in stickersCont) {
            Destroy(obj.gameObject);
        }

        // Starts true, so a surface with no stickers counts as completed.
        var completed = true;

        foreach (var stickerDef in surface.stickers)
        {
            AddStickerSlot(stickerDef);

            if (!appController.WasStickerFound(stickerDef))
            {
                completed = false;
            }
        }

        completedObj.SetActive(completed);
    }

    private void AddStickerSlot(StickerDefScript def)
    {
        var slot = PoolsManager.InstantiatePrefab(stickerSlotPrefab, stickersCont, default(Vector3), default(Quaternion), false);
        slot.Setup(def);
        slot.gameObject.SetActive(true);
        slot.Refresh(appController);
    }

    public void MoveNext(int direction)
    {
        var allSurface = appController.coreGame.def.levels
            .SelectMany(ld => ld.newSurfaces).ToList();
        var oldIdx = allSurface.IndexOf(currentSurface);

        // Adding Count before the modulo keeps the index non-negative when stepping back: with 5
        // surfaces, index 0 and direction -1 give (0-1+5)%5 = 4.
        var newIdx = (oldIdx + direction + allSurface.Count) % allSurface.Count;

        var surface = allSurface[newIdx];
        OpenCity(surface);
    }

    
}
