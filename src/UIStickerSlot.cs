/*
 * Shows one sticker with its reward count; Setup must come first because Refresh and SetUnlocked
 * read Def.
 */
using OHM.UnityToolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIStickerSlot : MonoBehaviour
{
	[SerializeField] Image stickerImage;
	[SerializeField] UIIncrementableCounter lockLevelCounter;
	[SerializeField] UIIncrementableCounter rewardsCounter;
	[SerializeField] Animator animator;

    private static readonly int ANIM_STATE_OFF = 1;
    private static readonly int ANIM_STATE_ON = 0;
    private static readonly int ANIM_STATE_LOCKED = 2;

    public StickerDefScript Def { get; private set; }

	// -------- PUBLIC ---------

	public void Setup(StickerDefScript def)
	{
		Def = def;
        stickerImage.sprite = Def.sprite;
    }

	public void Refresh(AppController app)
	{
        // The animator state is on when the sticker was found and off otherwise; this slot never
        // uses the locked state.
        int state = ANIM_STATE_OFF;

        if (app.WasStickerFound(Def))
        {
            state = ANIM_STATE_ON;
        }

        animator.SetInteger("state",state);

        if (lockLevelCounter != null)
        {
            lockLevelCounter.Init(0);
        }

        rewardsCounter.Init(Def.rewards);
    }

    /// <summary>
    /// Used by the level-up popup: shows the sticker in the not-found state with its rewards,
    /// without asking the controller.
    /// </summary>
    public void SetUnlocked()
    {
        animator.SetInteger("state", ANIM_STATE_OFF);
        rewardsCounter.Init(Def.rewards);
    }
}
