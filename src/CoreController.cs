/*
 * Drives the wall-cleaning play area. It keeps three pooled surfaces (previous, current, next)
 * laid out sectionDeltaX apart and points the clean controller at the current one. When that
 * surface is cleaned, it shifts the trio forward and pans the camera in a coroutine. Reset must
 * run before play, because it creates the random generator and the first surfaces that
 * CreateSection, the auto cleaners and the transition rely on. UpdateUpgrades reads stat levels
 * from a LevelsHandler to size the hand cleaner and rebuild the pooled auto cleaners. Update sends
 * mouse input to whichever hand cleaner is active, and ShowLevelTransition swaps in the
 * level-unlock one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OHM.UnityToolkit;

using OHM.UnityToolkit.Pooling;
using OHM.UnityToolkit.Vibration;
using System;
using OHM.UnityToolkit.Inventory;
using UnityEngine.Events;


public class CoreController : MonoBehaviour
{
	[SerializeField] public CleanController cleanController;


	// ----- Instanciate-----
	[SerializeField] private new Camera camera;
	[SerializeField] private HandCleaner handCleaner;
	[SerializeField] private AutoCleaner autoCleanerPrefab;

	[SerializeField] private Sticker stickerPrefab;

	[SerializeField] private CleanableSurface surfacePrefab;
	[SerializeField] private CleanableSurface levelUnlockTranstionPrefab;
	[SerializeField] private HandCleaner levelUnlockHandCleaner;
	/// <summary>
	/// Used as both width and height of the level-unlock hand cleaner.
	/// </summary>
	[SerializeField] private int levelUnlockCleanerSize;

	[SerializeField] public Transform instanceCont;


	// ----- Configuration -----
	[SerializeField] public RuntimeAnimatorController buildingAnim;

	[SerializeField] public CoreGameDef def;
	/// <summary>
	/// Horizontal spacing between sections; CreateSection places section i at x = i *
	/// sectionDeltaX, so with 20 the first three land at -20, 0 and 20.
	/// </summary>
	[SerializeField] private float sectionDeltaX;
	[SerializeField] private float transitionDuration;
	[SerializeField] private AnimationCurve transitionCurve;
	/// <summary>
	/// Every surface, pooled or transition, is placed at this Y.
	/// </summary>
	[SerializeField] private float wallY;


	// ----- Events -----
	[HideInInspector] public UnityEvent onSectionCleaned;
	[HideInInspector] public UnityEvent onSectionStart;
	[HideInInspector] public UnityEvent onTransitionCleaned;
	[HideInInspector] public Sticker.StickerCleanedEvent onStickerCleaned = new Sticker.StickerCleanedEvent();

	// Debug
	public SurfaceDef forcedSurface;

	// Public properties
	public int CurrentLevelIdx { get; private set; }
	public LevelDef CurrentLevel { get; private set; }
	public int CurrentSectionIdx { get; private set; }
	/// <summary>
	/// Seconds since SetCurrentSurface last ran.
	/// </summary>
	public float CurrentSectionDuration => Time.time - currentSectionStartTime;
	public bool IsTransition { get; private set; }

	public SurfaceDef CurrentSurfaceDef => currentSurface == null ? null : currentSurface.Def;


	// Local variables
	private CleanableSurface prevSurface;
	private CleanableSurface currentSurface;
	private CleanableSurface nextSurface;
	private HandCleaner currentHandCleaner;
	private List<AutoCleaner> autoCleaners = new List<AutoCleaner>();
	private System.Random random;
	private float currentSectionStartTime;
	/// <summary>
	/// True while MoveToNextSection pans; ChangeLevel then leaves repositioning to the coroutine,
	/// which calls ResetRoot when it ends.
	/// </summary>
	private bool inTransition;
	private int bgIndex = 0;
	private bool draggingCam;
	private Vector3 downPos;

	/// <summary>
	/// Kept so ShowLevelTransition can stop a pan that is still running.
	/// </summary>
	private Coroutine sectionTransitionCoroutine;

	public void Start()
	{
		levelUnlockHandCleaner.gameObject.SetActive(false);
	}

	public void Clean()
	{
		PoolsManager.ReleaseAllPooledChildren(instanceCont);
		foreach (Transform child in instanceCont) PoolsManager.ReleaseObject(child.gameObject);
	}

	public void UpdateUpgrades(LevelsHandler upgradesLevels, bool autoOn)
	{
		// Upgrade values are floats truncated to whole pixel sizes, so a value of 37.8 gives a
		// 37x37 cleaner.
		int handDiameter = (int)upgradesLevels.GetTypedLevel<UpgradableFloat>(def.handCleanSizeLevels).levelDef.value;
		handCleaner.SetSize(handDiameter, handDiameter);

		float autoCleanSpeed = upgradesLevels.GetTypedLevel<UpgradableFloat>(def.autoCleanSpeedLevels).levelDef.value;
		int autoCleanDiameter = (int)upgradesLevels.GetTypedLevel<UpgradableFloat>(def.autoCleanSizeLevels).levelDef.value;
		// With autoOn false the count is forced to 0, so the check below releases every auto
		// cleaner.
		int autoCleanCountFinal = autoOn ? (int)upgradesLevels.GetTypedLevel<UpgradableFloat>(def.autoCleanCountLevels).levelDef.value : 0;
		
		// If we need to update generation count, do that
		if (autoCleanCountFinal != autoCleaners.Count)
		{
			CleanAutoCleaners();
			CreateAutoCleaners(autoCleanCountFinal);
		}

		foreach (var a in autoCleaners)
		{
			a.maxSpeed = autoCleanSpeed;
			a.SetSize(autoCleanDiameter, autoCleanDiameter);
		}
	}

	private void CleanAutoCleaners()
	{
		foreach (var a in autoCleaners)
		{
			PoolsManager.ReleaseObject(a.gameObject);
		}
		autoCleaners.Clear();
	}

	private void CreateAutoCleaners(int count)
	{
		for (int i = 0; i < count; i++)
		{
			var newAutoCleaner = PoolsManager.InstantiatePrefab(autoCleanerPrefab, instanceCont);
			// Needs random, which Reset creates, so auto cleaners can only be built after Reset
			// has run.
			newAutoCleaner.Setup(cleanController, random);
			newAutoCleaner.gameObject.SetActive(true);
			// Each new cleaner targets the first entry of the clean controller's toClean list, so
			// that list must not be empty here.
			newAutoCleaner.InitTarget(cleanController.toClean[0]);
			autoCleaners.Add(newAutoCleaner);
		}
	}

	public void Reset(int levelIdx, int sectionIdx, LevelsHandler upgradesLevels, bool autoOn)
	{
		// The parameterless constructor is time-seeded, so section layouts differ between resets.
		random = new System.Random();

		IsTransition = false;

		CurrentLevelIdx = levelIdx;
		CurrentLevel = def.GetGlobalLevel(levelIdx);
		CurrentSectionIdx = sectionIdx;
		
		// Empties the auto cleaner list, so the UpdateUpgrades call below always recreates them
		// when the count is above zero.
		CleanAutoCleaners();

		Clean();

		currentHandCleaner = handCleaner;
		camera.transform.position = new Vector3(0, 0, -10);

		// Builds sections -1, 0 and 1 at -sectionDeltaX, 0 and +sectionDeltaX; only section 0
		// becomes current and gets the cleaned listener.
		prevSurface = CreateSection(-1);
		SetCurrentSurface(CreateSection(0));
		nextSurface = CreateSection(1);

		// At this point the auto cleaner list is empty, so only the hand cleaner is set up here;
		// new auto cleaners are set up in CreateAutoCleaners.
		SetupCleaners();

		UpdateUpgrades(upgradesLevels, autoOn);
		currentSurface.bg.Reset();
	}

	public void ChangeLevel(int levelIdx)
	{
		CurrentLevelIdx = levelIdx;
		CurrentLevel = def.GetGlobalLevel(levelIdx);
		CurrentSectionIdx = 0;

		if (!inTransition)
		{
			ResetRoot();
		}
		
		// The three existing surfaces are kept and only their backgrounds reset; sections created
		// later draw from the new level's surface pool.
		prevSurface.bg.Reset();
		currentSurface.bg.Reset();
		nextSurface.bg.Reset();
	}

	private void ResetRoot()
	{
		// Move all things to their proper position
		prevSurface.transform.position = new Vector3(sectionDeltaX * -1, wallY, 0);
		currentSurface.transform.position = new Vector3(0, wallY, 0);
		nextSurface.transform.position = new Vector3(sectionDeltaX * 1, wallY, 0);

		// The camera keeps its y and z; only x follows the current surface, which is now at 0.
		var camPos = camera.transform.position;
		camPos.x = currentSurface.transform.position.x;
		camera.transform.position = camPos;
	}

	private void SetupCleaners()
	{
		handCleaner.Setup(cleanController);
		for (int i = 0; i < autoCleaners.Count; i++)
		{
			AutoCleaner a = autoCleaners[i];
			a.Setup(cleanController);
		}
	}

	private void RefreshAutoCleanersTargets()
	{
		for (int i = 0; i < autoCleaners.Count; i++)
		{
			AutoCleaner a = autoCleaners[i];
			a.InitTarget(cleanController.toClean[0]);
		}
	}

	private void StopCleaners()
	{
		handCleaner.IsCleaning = false;
		for (int i = 0; i < autoCleaners.Count; i++)
		{
			AutoCleaner a = autoCleaners[i];
			a.IsCleaning = false;
		}
	}

	private void SetCurrentSurface(CleanableSurface surface)
	{
		// Restart point for CurrentSectionDuration.
		currentSectionStartTime = Time.time;
		currentSurface = surface;
		cleanController.Reset(surface);
		surface.onCleaned.AddListener(OnCurrentSectionCleaned);
	}

	private void NextSection()
	{
		// Incremented first, so the section created below is one past the new index; going from 2
		// to 3 creates section 4.
		CurrentSectionIdx += 1;
		

		// The old previous surface is handed to the coroutine, which releases it once the pan
		// ends.
		var prevPrev = prevSurface;

		// Current becomes prev
		prevSurface = currentSurface;

		// Next becomes current
		SetCurrentSurface(nextSurface);

		// Generate a new one and put is as next
		nextSurface = CreateSection(CurrentSectionIdx + 1);
		// CreateSection placed it at index * sectionDeltaX, but ResetRoot keeps moving the trio
		// back near the origin, so it is placed relative to the new current one: with current at
		// sectionDeltaX, it goes to 2 * sectionDeltaX.
		nextSurface.transform.position = new Vector3(currentSurface.transform.position.x + sectionDeltaX, wallY, 0);

		// Ends any running strokes so nothing cleans during the pan.
		StopCleaners();
		sectionTransitionCoroutine = StartCoroutine(MoveToNextSection(prevPrev));
	}

	private CleanableSurface CreateSection(int index)
	{
		var unlockedSurfaces = def.GetAllSurfacesUpToLevel(CurrentLevelIdx);
		// The surface and sticker count are drawn before the overrides below, so random is used
		// even when forcedSurface or debug data replaces them.
		var surface = unlockedSurfaces[random.ListIndex(unlockedSurfaces)];

		var stickerCount = RandomPoolUtils.DrawElementFromPool<StickersCountElem, int>(random, def.stickersCount);

		// forcedSurface replaces only the surface and keeps the drawn sticker count; debug data
		// replaces both.
		if (forcedSurface != null)
		{
			surface = forcedSurface;
		}
		else if (def.useDebug)
		{
			// Adding Count keeps index -1 in range: with 3 debug surfaces, -1 maps to 2 and 4 maps
			// to 1.
			var debug = def.debugSurfaces[(index + def.debugSurfaces.Count) % def.debugSurfaces.Count];
			stickerCount = debug.stickersCount;
			surface = debug.surface;
		}

		var newSurface = PoolsManager.InstantiatePrefab(surfacePrefab, instanceCont, new Vector3(sectionDeltaX * index, wallY, 0));

		newSurface.gameObject.SetActive(true);

		newSurface.Setup(surface, def.fullCleanPercent);

		InitStickers(stickerCount, surface, newSurface);

		var bgVisual = surface.bgPrefab;
		newSurface.bg = PoolsManager.InstantiatePrefab(bgVisual, newSurface.bgCont, Vector3.zero);
		newSurface.bg.gameObject.SetActive(true);
		bgIndex++;

		// Tests CurrentSectionIdx, not the index argument: with sectionCount 5, every section
		// created once the current index reaches 5 shows the level-cleaned background.
		if (CurrentSectionIdx >= CurrentLevel.sectionCount)
		{
			newSurface.bg.LevelCleaned();
		}

		return newSurface;
	}

	private StickerDefScript DrawSticker(SurfaceDef surface)
	{
		// Copy rarity table to remove all rarities that do not exist is surface
		var newRarityTable = new List<RarityElem>(def.rarity);
		// Drops rarities that no sticker on this surface has, so the weighted draw can only pick a
		// rarity that has at least one candidate.
		newRarityTable.RemoveAll(r => surface.stickers.Find(s => s.rarity == r.element) == null);

		var selectedRarity = RandomPoolUtils.DrawElementFromPool<RarityElem, Rarity>(this.random, newRarityTable);

		// Get all sticker of that rarity in surface
		var stickers = new List<StickerDefScript>(surface.stickers);
		stickers.RemoveAll(s => s.rarity != selectedRarity);

		// A null result is skipped by InitStickers, so a surface can end up with fewer stickers
		// than drawn.
		if (stickers.Count == 0)
		{
			return null;
		}

		return stickers[random.ListIndex(stickers)];
	}

	private void InitStickers(int stickerCount, SurfaceDef surfaceDef, CleanableSurface surface)
	{
		List<Vector3> allPositions = new List<Vector3>();
		// Squared sticker diameter in world units, compared against sqrMagnitude to avoid square
		// roots; a radius of 50 with a PPU of 100 gives a diameter of 1, so minDist is 1.
		float minDist = Mathf.Pow((stickerPrefab.radius * 2f) / Cleaner.PPU, 2);

		for (int f = 0; f < stickerCount; f++)
		{
			var stickerToInstantiate = DrawSticker(surfaceDef);
			if (stickerToInstantiate == null) continue;

			// After 300 failed tries the last candidate position is used anyway, so stickers may
			// overlap on crowded surfaces.
			int maxTry = 300;
			bool found = false;
			Vector3 newPos = surface.transform.position;
			while(!found && maxTry > 0)
			{
				// Pixel coordinates stay a radius away from each edge so the sticker fits inside
				// the surface.
				int posX = random.MinMax(stickerPrefab.radius, surface.Width-stickerPrefab.radius);
				int posY = random.MinMax(stickerPrefab.radius, surface.Height-stickerPrefab.radius);
				newPos = surface.PixelToWorldPos(posX, posY);
				maxTry--;
				found = true;

				foreach(var p in allPositions)
				{
					if((p - newPos).sqrMagnitude < minDist)
					{
						found = false;
						break;
					}
				}
			}

			var newSticker = PoolsManager.InstantiatePrefab(stickerPrefab, surface.transform);
			newSticker.transform.position = newPos;
			newSticker.Setup(stickerToInstantiate, surface);
			newSticker.gameObject.SetActive(true);
			newSticker.onCleaned.AddListener(OnStickerFound);

			allPositions.Add(newPos);
		}
	}

	private void OnStickerFound(Sticker s)
	{
		this.onStickerCleaned.Invoke(s);
		VibrationManager.Vibrate(VibrationManager.VibrationType.SYSTEM_SELECTION);
	}

	private void OnCurrentSectionCleaned()
	{
		onSectionCleaned.Invoke();
		// Checked before NextSection increments the index, so sectionCount - 1 means the section
		// just cleaned was the level's last.
		if (CurrentSectionIdx == (CurrentLevel.sectionCount - 1))
		{
			// Last section, put all walls level cleaned
			currentSurface.bg.LevelCleaned();
			nextSurface.bg.LevelCleaned();
		}
		// Runs before NextSection, while currentSurface and nextSurface still refer to the cleaned
		// surface and its successor.
		currentSurface.bg.WallCleaned();
		nextSurface.bg.WallCleaned();
		NextSection();
		VibrationManager.Vibrate(VibrationManager.VibrationType.SYSTEM_SUCCESS);
	}

	private IEnumerator MoveToNextSection(CleanableSurface surfaceToDestroy)
	{
		inTransition = true;

		Vector3 camPos = camera.transform.position;

		float duration = this.transitionDuration;
		while(duration > 0)
		{
			// Goes from 0 toward 1 as the countdown runs: with transitionDuration 0.5, after 0.25
			// s time is 0.5, then it is eased through transitionCurve.
			float time = 1.0f - (duration / this.transitionDuration);

			// After NextSection, prevSurface is the surface just cleaned and currentSurface is its
			// successor, so the camera pans from the old section to the new one.
			camPos.x = Mathf.Lerp(prevSurface.transform.position.x, currentSurface.transform.position.x, this.transitionCurve.Evaluate(time));
			camera.transform.position = camPos;

			// If transitionDuration is zero or less, the loop is skipped and the camera snaps
			// straight to the new section.
			yield return new WaitForEndOfFrame();
			duration -= Time.deltaTime;
		}

		// Re-Adjust to the right section
		camPos.x = currentSurface.transform.position.x;
		camera.transform.position = camPos;

		// Shifts all three surfaces back so the current one sits at x 0 again, keeping positions
		// near the origin however many sections pass.
		ResetRoot();

		// Destroy old section
		PoolsManager.ReleaseObject(surfaceToDestroy.gameObject);

		// Update surfaces for cleaners
		RefreshAutoCleanersTargets();

		inTransition = false;

		onSectionStart.Invoke();

		sectionTransitionCoroutine = null;
	}

	[ContextMenu("Test level unlock")]
	public void ShowLevelTransition()
	{
		ShowLevelTransition(def.levels[0].newSurfaces[0]);
	}

	public void ShowLevelTransition(SurfaceDef newSurfaceDef)
	{
		// Stopped first so the pan cannot later move or release surfaces that Clean is about to
		// release.
		if (this.sectionTransitionCoroutine != null)
		{
			StopCoroutine(this.sectionTransitionCoroutine);
			this.sectionTransitionCoroutine = null;
			this.inTransition = false;
		}

		Clean();

		// Cleans all autocleaners
		CleanAutoCleaners();

		var camPos = camera.transform.position;
		camPos.x = 0;
		camera.transform.position = camPos;

		// A fresh definition for the unlock surface, built from the new surface's thumbnail and
		// background.
		var surfaceDef = new SurfaceDef();
		surfaceDef.bgPrefab = null;
		surfaceDef.surfaceSprite = newSurfaceDef.thumbSprite;
		surfaceDef.bgPrefab = newSurfaceDef.bgPrefab;


		var newSurface = PoolsManager.InstantiatePrefab(levelUnlockTranstionPrefab, instanceCont, new Vector3(0, wallY, 0));
		newSurface.gameObject.SetActive(true);

		newSurface.Setup(surfaceDef, def.fullCleanPercent);

		// Cleaning now targets the unlock surface instead of any section.
		cleanController.Reset(newSurface);

		levelUnlockHandCleaner.gameObject.SetActive(true);
		levelUnlockHandCleaner.Setup(cleanController);
		levelUnlockHandCleaner.SetSize(levelUnlockCleanerSize, levelUnlockCleanerSize);
		// Update drives this cleaner from now on; only Reset switches back to the regular hand
		// cleaner.
		this.currentHandCleaner = levelUnlockHandCleaner;
		this.IsTransition = true;

		// On completion the unlock cleaner is hidden and listeners are told; currentHandCleaner is
		// left unchanged.
		newSurface.onCleaned.AddListener(delegate
		{
			levelUnlockHandCleaner.gameObject.SetActive(false);
			onTransitionCleaned.Invoke();
		});
	}

	// Update is called once per frame
	public void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			downPos = GetInputWorldPos();

			// A press outside any cleanable spot starts a camera drag instead of a stroke.
			if (!currentHandCleaner.TryStartCleaning(downPos))
			{
				draggingCam = true;
			}
		}

		if (Input.GetMouseButton(0))
		{
			if (currentHandCleaner.IsCleaning)
			{
				currentHandCleaner.UpdateCleaning(GetInputWorldPos());
			}
			else if (draggingCam)
			{
				var delta = GetInputWorldPos() - this.downPos;
				delta.z = 0;
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			// Runs on every release, whether a stroke or a drag was active.
			currentHandCleaner.StopCleaning();
			draggingCam = false;
		}
	}

	private Vector3 GetInputWorldPos()
	{
		// Flattens z to 0 to match the plane the surfaces lie in.
		var pos = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.z = 0;
		return pos;
	}

	// Debug
	public void SetCanLevelUp()
	{
		// Debug: an index past sectionCount makes CreateSection mark new backgrounds as level
		// cleaned.
		CurrentSectionIdx = CurrentLevel.sectionCount + 1;
	}

	public void SetCanLevelUpNext()
	{
		// Debug: makes the current section the last one, so cleaning it triggers the level-cleaned
		// walls.
		CurrentSectionIdx = CurrentLevel.sectionCount - 1;
	}
}
