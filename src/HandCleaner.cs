/*
 * Pointer-driven cleaner: TryStartCleaning offsets the press by delta and starts only where the
 * controller reports a cleanable area, UpdateCleaning follows the pointer and vibrates whenever
 * tiles get cleaned, and StopCleaning hides it.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Vibration;
using UnityEngine;

public class HandCleaner : Cleaner
{
	[SerializeField] private Vector2 delta;

	public override void Setup(CleanController controller)
	{
		base.Setup(controller);
	}

	public bool TryStartCleaning(Vector2 pos)
	{
		pos += delta;
		bool toRet = cleanController.CleanablePosition(pos, this.width, this.height);
		if (toRet)
		{
			this.IsCleaning = true;
			StartCleaning(pos);
			this.SetVisible(true);
			return true;
		}

		return false;
	}

	public void UpdateCleaning(Vector2 pos)
	{
		if (!this.IsCleaning) return;

		pos += delta;
		transform.position = pos;
		var tiles = this.CleanAt(pos);
		if (tiles > 0)
		{
			VibrationManager.Vibrate(VibrationManager.VibrationType.LIGHT_IMPACT);
		}
	}

	public void StopCleaning()
	{
		this.SetVisible(false);
		this.IsCleaning = false;
	}
}
