/*
 * Shows one surface with its unlock level, lock state and a sticker-completion gauge. Setup fixes
 * the surface and the click action; Refresh recomputes everything else from the controller.
 */
using OHM.UnityToolkit.UI;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UISurfaceSlot : MonoBehaviour
{
    [SerializeField] Image surfaceImage;
    [SerializeField] UIIncrementableCounter lockLevelCounter;
    [SerializeField] Animator animator;
    [SerializeField] TextWrapper title;
    [SerializeField] Button button;
    [SerializeField] RectTransform completionGauge;
    [SerializeField] GameObject completedObj;

    private static readonly int ANIM_STATE_OFF = 1;
    private static readonly int ANIM_STATE_ON = 0;
    private static readonly int ANIM_STATE_LOCKED = 2;

    public SurfaceDef Def { get; private set; }

    // -------- PUBLIC ---------

    public void Setup(SurfaceDef def,UnityAction onClick)
    {
        Def = def;
        surfaceImage.sprite = Def.thumbSprite;
        title.text = Def.GetName();
        // A null click action leaves the button without a listener, as the level-up popup passes.
        if (onClick!=null)
        {
            button.onClick.AddListener(onClick);
        }
    }

    public void Refresh(AppController app)
    {
        int state = ANIM_STATE_LOCKED;

        if (app.IsSurfaceUnlocked(Def))
        {
            state = ANIM_STATE_ON;
        }

        animator.SetInteger("state", state);

        // The unlock level is shown one-based, like the other level counters.
        lockLevelCounter.Init(app.GetSurfaceUnlockLevel(Def)+1);

        int count = Def.stickers.Count;
        if (count > 0)
        {
            int foundStickersCount = Def.stickers.Where(s => app.WasStickerFound(s)).Count();

            // The fraction of stickers found sets the gauge's bottom anchor: 3 of 4 found gives
            // 0.75, and 4 of 4 gives 1 and shows the completed marker.
            float anchorBottom = ((float)foundStickersCount) / ((float)count);

            completionGauge.anchorMin = new Vector2(0, anchorBottom);
            completedObj.gameObject.SetActive(foundStickersCount == count);
        }
        else
        {
            // A surface with no stickers gets a bottom anchor of 1 and never counts as completed,
            // which also avoids dividing by zero.
            completionGauge.anchorMin = new Vector2(0, 1);
            completedObj.gameObject.SetActive(false);
        }
    }

    public void SetUnlocked()
    {
        animator.SetInteger("state", ANIM_STATE_ON);
    }
}
