/*
 * Shows a building sticker whose Animator state follows the app's sticker progress. Awake copies
 * the sprite onto a new child renderer and subscribes to sticker-cleaned and sticker-found events.
 * OnEnable adds the Animator on first use and sets its on flag from whether the sticker was
 * already found.
 */
using UnityEngine;

public class BuildingSticker : MonoBehaviour
{
    [SerializeField]
    private StickerDefScript sticker;

    private Animator anim;

    private AppController app;

    void Awake()
    {
        app = GameObject.FindObjectOfType<AppController>();

   
        var spriteRenderer=GetComponent<SpriteRenderer>();

        //Fix unity bug https://issuetracker.unity3d.com/issues/spriterenderer-maskinteraction-can-only-be-changed-when-the-scene-is-saved
        var go=new GameObject("new");
        go.transform.parent=transform;
        go.transform.localScale=Vector3.one;
        go.transform.localPosition=Vector3.zero;

        // The child copies sorting layer, order and mask interaction so it draws where the
        // original would.
        var actSpriteRenderer=go.AddComponent<SpriteRenderer>();
        actSpriteRenderer.sortingLayerName=spriteRenderer.sortingLayerName;
        actSpriteRenderer.sortingOrder=spriteRenderer.sortingOrder;
        actSpriteRenderer.maskInteraction=spriteRenderer.maskInteraction;
        actSpriteRenderer.sprite=spriteRenderer.sprite;

        app.coreGame.onStickerCleaned.AddListener(onStickerCleaned);
        app.onNewStickerFound.AddListener(onStickerFound);
    }

    private void OnEnable()
    {
        bool active= app.WasStickerFound(sticker);

        // The Animator is added once, on the first enable, using the shared building animator
        // controller.
        if (anim == null)
        {
            anim = gameObject.AddComponent<Animator>();
            anim.runtimeAnimatorController = app.coreGame.buildingAnim;
        }

        anim.SetBool("on", active);
    }

    private void onStickerCleaned(Sticker newStick)
    {
        if (newStick.Def == sticker)
        {
            anim.SetTrigger("found");
        }
    }

    private void onStickerFound(StickerDefScript newStick)
    {
        if(newStick == sticker)
        {
            anim.SetBool("on", true);
        }
    }

}
