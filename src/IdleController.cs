/*
 * Computes offline currency from the time since the last saved collection, at rewardsPerMinute,
 * scaled by idleSpeed and capped at maxIdleDurationSeconds. Rewards become due on the first
 * SetConf or on resuming after the minimum idle time. Callers fetch them with
 * GetPendingIdleRewards, may double them once, then commit them with ApplyPendingIdleRewards,
 * which moves the saved timestamp to the fetch moment. SetConf must run before any duration check,
 * since those checks read conf.
 */
using System;
using UnityEngine;
using OHM.UnityToolkit;
using UnityEngine.Events;
using UnityEngine.UI;

public class IdleConf
{
	public double minIdleDurationSeconds;
	public double maxIdleDurationSeconds;
	public float rewardsPerMinute;
}

public class IdleController : MonoBehaviour
{
	public class RewardEvent : UnityEvent<SavedDataTU>
	{
	}

	public SavedDataController savedDataController;

	public RewardEvent onRewardsGivenEvent = new RewardEvent();

	private IdleConf conf;
	private int idleSpeed;

	private bool shouldGiveRewards;

	private SavedDataTU pendingIdleRewards;
	private DateTime pendingIdleTime;
	private bool hasPending;

	private bool doubled;

	/// <summary>
	/// Lets only the first SetConf mark rewards as due at launch.
	/// </summary>
	private bool justStarted = true;

	public void Awake()
	{
		idleSpeed = 1;
		doubled = false;
	}

	public void OnApplicationPause(bool pause)
	{
		if (!pause && conf != null && IsMinIdleDurationDone())
		{
			shouldGiveRewards = true;
		}
	}
	
	public void SetConf(IdleConf conf)
	{
		this.conf = conf;

		InitIdle();

		if (justStarted && IsMinIdleDurationDone())
		{
			shouldGiveRewards = true;
		}

		justStarted = false;
	}

	public void InitIdle()
	{
		// A negative value, which is the saved default, means idle tracking never started, so it
		// starts now.
		if (savedDataController.SavedData.lastIdleGetTime < 0)
		{
			savedDataController.SavedData.lastIdleGetTime = DateTime.UtcNow.Ticks;
			savedDataController.SaveData();
		}
	}

	public bool IsMinIdleDurationDone()
	{
		TimeSpan durations = GetIdleDurations();

		TimeSpan minDuration = TimeSpan.FromSeconds(conf.minIdleDurationSeconds);

		return durations >= minDuration;
	}

	public bool ShouldGiveIdleRewards()
	{
		if (!shouldGiveRewards) return false;
		if (!IsMinIdleDurationDone()) return false;

		SavedDataTU currentRewards = GetCurrentIdleRewards();
		return currentRewards.count > 0;
	}

	SavedDataTU GetCurrentIdleRewards()
	{
		TimeSpan durations = GetIdleDurations();
		double minutes = durations.TotalMinutes;

		// Truncated to int: 2.5 per minute over 90 minutes gives 225, and less than one unit gives
		// 0, which ShouldGiveIdleRewards treats as nothing to give.
		SavedDataTU rewards = new SavedDataTU(SavedDataTUType.CURRENCY, (int) (conf.rewardsPerMinute * minutes));

		return rewards;
	}

	public SavedDataTU GetPendingIdleRewards()
	{
		pendingIdleTime = DateTime.UtcNow;
		pendingIdleRewards = GetCurrentIdleRewards();
		doubled = false;

		hasPending = true;

		shouldGiveRewards = false;

		return pendingIdleRewards;
	}

	public void DoubleRewards()
	{
		if (!doubled)
		{
			pendingIdleRewards.count *= 2;
			doubled = true;
		}
	}

	public void ApplyPendingIdleRewards()
	{
		if (!hasPending) return;

		savedDataController.SavedData.inventory.AddReward(pendingIdleRewards);

		onRewardsGivenEvent.Invoke(pendingIdleRewards);

		// Uses the fetch time, not now, so time spent on the reward screen counts toward the next
		// idle period.
		savedDataController.SavedData.lastIdleGetTime = pendingIdleTime.Ticks;

		hasPending = false;
		doubled = false;
	}

	public void SetIdleSpeed(int speed)
	{
		idleSpeed = speed;
	}

	private TimeSpan GetIdleDurations()
	{
		DateTime idleStart = new DateTime(savedDataController.SavedData.lastIdleGetTime);

		// A saved time in the future yields zero idle time.
		if (idleStart > DateTime.UtcNow)
		{
			return TimeSpan.Zero;
		}

		TimeSpan durations = DateTime.UtcNow - idleStart;
		// The speed multiplies elapsed time before the cap, so speed 2 turns one real hour into
		// two.
		durations = TimeSpan.FromTicks(durations.Ticks * idleSpeed);

		TimeSpan maxDuration = TimeSpan.FromSeconds(conf.maxIdleDurationSeconds);

		if (durations > maxDuration)
		{
			return maxDuration;
		}

		return durations;
	}
}
