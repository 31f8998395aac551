/*
 * Tracks one stat's upgrade level: Refresh takes the level index from the inventory count for the
 * type, then fetches that level's definition.
 */
using OHM.UnityToolkit.Inventory;
using UnityEngine;

public abstract class BaseLevelHandler
{
	public SavedDataTUType type;
	public int levelIdx;
	public abstract UpgradableBase BaseDef();
	public abstract void Refresh(CoreGameDef coreDef, SavedDataInventory inventory);
}

public class LevelHandler<LevelDefType> : BaseLevelHandler where LevelDefType : UpgradableBase, new()
{
	public LevelDefType levelDef;

	public LevelHandler(SavedDataTUType type)
	{
		this.type = type;
	}

	public override UpgradableBase BaseDef()
    {
		return levelDef;
    }

	public override void Refresh(CoreGameDef coreDef, SavedDataInventory inventory)
    {
		levelIdx = inventory.GetCount(type);
		// The as-cast yields null when the returned definition is not a LevelDefType.
		levelDef = coreDef.GetLevel(type, levelIdx) as LevelDefType;
	}
}
