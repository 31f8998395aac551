/*
 * Moves an automatic cleaner across a CleanableSurface in horizontal passes. InitPos picks a
 * random dirty pixel, snaps it to a row band, places the cleaner on the nearer side edge and
 * targets the opposite edge. Update moves toward that target at maxSpeed, cleaning through the
 * base CleanAt, and starts a new pass when the target is reached or the row stays empty past
 * maxEmptyCleanTime. With no dirty pixel left, IsCleaning is cleared and the cleaner is hidden.
 */
using OHM.UnityToolkit.Pooling;
using UnityEngine;
using System;
using Random = System.Random;

public class AutoCleaner : Cleaner {
    [SerializeField]
    private SkinDef skinDef;
    [SerializeField]
    public float maxSpeed;
    [SerializeField]
    public float maxEmptyCleanTime;
   

    private Vector3 target;
    private CleanableSurface currentlyCleaning;
    private int tx;
    private int ty;
    private float emptyCleanTime;

    private Random random;
    private SpriteRenderer karcherSprite;

    private Transform currentVisual;
    private Transform currentFx;

    public void Setup(CleanController controller, Random random) {
        base.Setup(controller);
        this.random = random;
        
        SetVisible(true);
        SetSkin(skinDef);

    }

    /// <summary>
    /// Pooled instances from a previous skin are released first, and visual is repointed so
    /// SetVisible acts on the new instance.
    /// </summary>
    public void SetSkin(SkinDef skin){
        if(currentVisual!=null){
            PoolsManager.ReleaseObject(currentVisual.gameObject);
        }
        currentVisual=PoolsManager.InstantiatePrefab<Transform>(skin.visualPrefab.transform, transform);
        currentVisual.gameObject.SetActive(true);
        visual = currentVisual.gameObject;
        
        karcherSprite = GetComponentInChildren<KarcherSprite>().GetComponent<SpriteRenderer>();

        if(currentFx!=null){
            PoolsManager.ReleaseObject(currentFx.gameObject);
        }
        currentFx=PoolsManager.InstantiatePrefab<Transform>(skin.fxPrefab.transform, transform);
        currentFx.gameObject.SetActive(true);
    }

    /// <summary>
    /// The second StartCleaning resets the sweep origin to the current transform position, which
    /// InitPos leaves unchanged when nothing is dirty.
    /// </summary>
    public void InitTarget(CleanableSurface target) {
        currentlyCleaning = target;
        InitPos();
        StartCleaning(transform.position);
    }

    private int CountDirtyUp(int x, int y) {
        return currentlyCleaning.CountDirtyPixelsInZones(x - width / 2, y - height / 2, x + width / 2, y + height * 2);
    }

    private int CountDirtyDown(int x, int y) {
        return currentlyCleaning.CountDirtyPixelsInZones(x - width / 2, y - height * 2, x + width / 2, y + height / 2);
    }

    private int CountDirtyLeft(int x, int y) {
        return currentlyCleaning.CountDirtyPixelsInZones(x - width * 2, y - height / 2, x + width / 2, y + height / 2);
    }

    private int CountDirtyRight(int x, int y) {
        return currentlyCleaning.CountDirtyPixelsInZones(x - width - 2, y - height / 2, x + width / 2, y + height * 2);
    }

    private Vector3 InitPos() {
        var sx = 0;
        var sy = 0;

        var foundClean = currentlyCleaning.GetFirstNonEmptyPixelRandom(random, out sx, out sy);
        if(!foundClean){
            IsCleaning = false;
            SetVisible(false);
            return Vector3.zero;
        }

        // Rows are three quarters of the cleaner's height so passes overlap. Example: Height 40
        // gives row 30; a dirty pixel at sy 70 falls in band 2, so the pass runs at y = 75.
        var row = Height * 3 / 4;
        var rowNb = currentlyCleaning.Height / row;
        var yp = sy / row;
        sy = yp * row + row / 2;
        var targetX = 0;
        if (sx < currentlyCleaning.Width / 2) {
            sx = 0;
            targetX = currentlyCleaning.Width;
        }
        else {
            sx = currentlyCleaning.Width;
            targetX = 0;
        }

        var targetY = sy;
        IsCleaning = true;
        SetVisible(true);
        tx = targetX;
        ty = targetY;
        target = currentlyCleaning.PixelToWorldPos(tx, ty);
        var startPos = currentlyCleaning.PixelToWorldPos(sx, sy);

        transform.position = startPos;

        // Moving right rotates by 90 degrees with the sprite unflipped; moving left uses -90
        // degrees and flips it.
        bool flipX = tx > sx;
        var nRot = new Vector3(0, 0, flipX ? 90f : -90f);
        transform.localRotation = Quaternion.Euler(nRot);
        karcherSprite.flipX = !flipX;
        // Resetting the sweep origin keeps CleanAt from cleaning a straight line across the jump
        // to the new start.
        StartCleaning(startPos);

        return startPos;
    }



    /// <summary>
    /// A finished or missing surface is replaced by the last uncleaned one in toClean, since the
    /// loop does not stop at the first.
    /// </summary>
    private void ComputeTarget() {
        if (currentlyCleaning == null || currentlyCleaning.Cleaned) {
            currentlyCleaning = null;
            foreach (var surface in cleanController.toClean) {
                if (!surface.Cleaned) {
                    currentlyCleaning = surface;
                }
            }
        }

        if (currentlyCleaning != null) {

            if (currentlyCleaning.FindNearestNonEmptyPixel(tx, ty, out tx, out ty, 20) || currentlyCleaning.GetFirstNonEmptyPixel(out tx,out ty)) {
                target = currentlyCleaning.PixelToWorldPos(tx, ty) + new Vector2(width / PPU * 0.5f, height / PPU * 0.5f);
            }
        }
    }

    private void Update() {
        if (currentlyCleaning != null) {

            // The travel budget is spent in steps because InitPos can teleport the cleaner
            // mid-frame; maxIt allows at most 99 steps.
            var toMove = maxSpeed * Time.deltaTime;

            var startPos = transform.position;
            var pos = startPos;
            var maxIt = 100;
            while (toMove > 0.0001f && (--maxIt > 0) && IsCleaning) {
                var lastD = pos;
                
                pos = Vector3.MoveTowards(pos, target, toMove);
                var d = pos - lastD;
                toMove-=d.magnitude;

                var cleanCount = CleanAt(pos);
                // MoveTowards only yields a zero step when the position is already at the target.
                bool changeTarget = d.magnitude == 0 || pos == target;
                if(cleanCount==0){
                    emptyCleanTime+=Time.deltaTime;
                    if(emptyCleanTime>maxEmptyCleanTime){
                        //If we havent seen traces for too long, just test if there are some traces left
                        currentlyCleaning.WorldToPixel(pos, out var px, out var py);
                        
                        // Counts dirty pixels from the current pixel to the target, extended
                        // vertically by half the cleaner's height past both rows; if none are
                        // left, the pass ends early.
                        var sign = ty>py ? 1:-1;
                        var testH=height/2;
                        var dRatio = currentlyCleaning.CountDirtyPixelsInZones(px, py- sign*testH, tx, ty + sign*testH);
                        if(dRatio==0){
                            changeTarget = true;
                        }
                    }
                } else {
                    emptyCleanTime = 0;
                }

              
                if (changeTarget) {
                    // Returns the new start, or Vector3.zero with IsCleaning cleared, which ends
                    // the loop.
                    pos=InitPos();
                }
            }
            transform.position = pos;
        }
    }
}
