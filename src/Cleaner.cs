/*
 * Base brush that cleans the controller's surfaces with a width by height pixel footprint, at 100
 * pixels per world unit. Setup must come before SetSize and CleanAt, since it creates the particle
 * system and stores the controller. CleanAt sweeps from the position set by StartCleaning or by
 * the previous call in steps of at most maxDelta, so fast moves leave no gaps, and each stamp
 * emits sparkles in proportion to the pixels it cleaned.
 */
using OHM.UnityToolkit.Pooling;
using UnityEngine;

public class Cleaner : MonoBehaviour
{
    [SerializeField]
    protected GameObject visual;
    [SerializeField]
    private bool scaleVisual;

    [SerializeField]
    protected int width;
    [SerializeField]
    protected int height;
    [SerializeField]
    private ParticleSystem partPrefab;

    [SerializeField]
    private float particlesPerPixelRatio;

    public int Width { get { return width; } }

    public int Height { get { return height; } }

    public static readonly float PPU = 100f;

    private float maxDelta;
    private ParticleSystem part;

    public bool IsCleaning { get; set; }

    protected CleanController cleanController;

    protected const float maxDeltaRatio = 0.5f;

    /// <summary>
    /// Creates the pooled particle system once; its emission shape matches the brush and it
    /// collides with the controller's ground.
    /// </summary>
    private void InitPart(CleanController controller)
    {
        if (part == null)
        {
            part = PoolsManager.InstantiatePrefab<ParticleSystem>(partPrefab, transform);
            part.gameObject.SetActive(true);
            var shape = part.shape;
            shape.scale = new Vector3(width / PPU, height / PPU, 1f);
            part.collision.SetPlane(0, controller.ground);
        }
    }

    public virtual void Setup(CleanController controller)
    {
        InitPart(controller);
        cleanController = controller;
        IsCleaning = false;
        SetVisible(false);
    }

    public void SetSize(int width, int height)
    {
        this.width = width;
        this.height = height;

        if (scaleVisual && visual != null)
        {
            visual.transform.localScale = new Vector2(width / PPU, height / PPU);
        }

        // Half the brush width in world units; for example, width 40 gives 0.2.
        maxDelta = width * maxDeltaRatio / PPU;

        var shape = part.shape;
        shape.scale = new Vector3(width / PPU, height / PPU, 1f);
    }

    private Vector2 lastPos;

    public void StartCleaning(Vector3 pos)
    {
        lastPos = pos;
    }

    public int CleanAt(Vector3 pos)
    {
        int cleanCount = 0;


        var delta = (Vector2)pos - lastPos;
        var dist = delta.magnitude;

        // Example: lastPos (0,0), pos (0.5,0) and maxDelta 0.2 give 2 stamps at 0.2 and 0.4, then
        // the final one at 0.5.
        if (dist > maxDelta)
        {
            var startPos = (Vector3)lastPos;
            var aStep = (Vector3)(delta.normalized * maxDelta);
            var steps = (int)(dist / maxDelta);

            for (int s = 0; s < steps; ++s)
            {
                startPos += aStep;
                cleanCount += CleanZone(startPos);
            }
        }

        cleanCount += CleanZone(pos);

        lastPos = pos;
        
        return cleanCount;
    }

    private int CleanZone(Vector3 pos)
    {
        var cleanCount = cleanController.CleanAt(pos, width, height);
        //Emit sparkles
        if (cleanCount > 0)
        {
            // At least one particle per cleaning stamp; for example, 250 pixels at ratio 0.02 emit
            // 5.
            var emitCount = Mathf.Max(1, (int)(cleanCount * particlesPerPixelRatio));
            
            part.Emit(emitCount);
        }

        return cleanCount;
    }

    protected void SetVisible(bool visible)
    {
        if (visual != null)
        {
            visual.SetActive(visible);
        }
    }
}
