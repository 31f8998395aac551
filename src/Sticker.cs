/*
 * Tracks one sticker on a CleanableSurface. Setup binds the definition and surface and resets
 * state, then Update polls each frame until the area under the sticker is cleaned. Cleaning is
 * handled once: it flips the animator flag, raises onCleaned and tries to play the cleaned FX.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using UnityEngine;
using UnityEngine.Events;

public class Sticker : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer sprite;

    [SerializeField]
    private int foundLayer;

    [SerializeField]
    public int radius;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private FX cleanedFx;

    [SerializeField]
    public StickerCleanedEvent onCleaned = new StickerCleanedEvent();


    public string ID { get { return Def.ID; } }

    public bool Cleaned { get; private set; }

    public StickerDefScript Def { get; private set; }

    private CleanableSurface surface;

    /// <summary>
    /// Must run before the first Update, which reads surface; resetting Cleaned and the animator
    /// lets the same instance be set up again.
    /// </summary>
    public void Setup(StickerDefScript def, CleanableSurface surface)
    {
        this.surface = surface;
        Def = def;
        Cleaned = false;
        animator.SetBool("Cleaned", false);
        sprite.sprite = def.sprite;
    }

    public void Update()
    {
        if(!Cleaned)
        {
            // Counts as cleaned when either the whole surface is cleaned or the circle of the
            // given radius around this sticker's position is.
            if(surface.Cleaned || surface.IsCircleCleaned(transform.position, radius))
            {
                Cleaned = true;
                animator.SetBool("Cleaned", true);
                onCleaned.Invoke(this);

                FX.TryPlayInstance(cleanedFx, transform);
            }
        }
    }

    public class StickerCleanedEvent : UnityEvent<Sticker> { }
}
