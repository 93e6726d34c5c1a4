/*
 * Applies virtual purchases to the player's saved state and answers currency and key questions for
 * the store. AddVirtualProduct resolves an item's config from the database asset and dispatches on
 * its type to a private grant method. Most grant methods change a controller on the app singleton
 * and then save the game. Balance, spend and conversion calls go straight to the currency
 * controller. The key and soft-gate helpers read level data for a chapter on the map.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using Core.Json.Areas;
using ObnoNex.Game.Match3Engine;
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.blackBoard;

public class VirtualPaymentsManager : MonoBehaviour
{
    private const string PARAM_DROID = "droid";
    /// <summary>
    /// Inspector-assigned item asset; every config lookup goes through it.
    /// </summary>
    public VirtualItemsDatabase database;

    public void AddVirtualProduct(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
        VirtualItemConfig virtualItemConfig = GetVirtualItemConfigByVirtualItemId(virtualPaymentId);
        if (virtualItemConfig == null)
        {
            return;
        }

        // Types without a case here, such as DROIDPOWERUP, grant nothing. Unknown items also grant
        // nothing, because the null check above returns first.
        switch (virtualItemConfig.type)
        {
            case VirtualItemData.VirtualItemTypes.HARD_CURRENCY:
                AddHardCoin(amount);
                break;
            case VirtualItemData.VirtualItemTypes.SOFT_CURRENCY:
                AddSoftCoin(amount);
                break;
            case VirtualItemData.VirtualItemTypes.POWERUP:
                AddPowerUp(virtualPaymentId, amount);
                break;
            case VirtualItemData.VirtualItemTypes.LIFE:
                AddLife(virtualPaymentId, amount);
                break;
            case VirtualItemData.VirtualItemTypes.MOVES:
                AddMoves(virtualPaymentId, amount);
                break;
            case VirtualItemData.VirtualItemTypes.KEYS:
                AddKeys(virtualPaymentId, amount);
                break;
            case VirtualItemData.VirtualItemTypes.LOCK:
                RemoveLock(virtualPaymentId, amount);
                break;
            case VirtualItemData.VirtualItemTypes.INFINITE_LIFES:
                AddInfiniteLife(virtualPaymentId, amount);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Translates the string id to its enum id and then uses the enum overload, which looks the
    /// config up a second time.
    /// </summary>
    public void AddVirtualProduct(string id, int amount)
    {
        VirtualItemConfig virtualItemConfig = GetVirtualItemConfigById(id);
        if (virtualItemConfig == null)
        {
            return;
        }

        AddVirtualProduct(virtualItemConfig.virtualPaymentId, amount);
    }

    public VirtualItemConfig GetVirtualItemConfigByVirtualItemId(VirtualItemData.VirtualItemIds virtualPaymentId)
    {
        return database.GetVirtualItemConfigByVirtualItemId(virtualPaymentId);
    }

    public VirtualItemConfig GetVirtualItemConfigById(string id)
    {
        return database.GetVirtualItemConfigById(id);
    }

    /// <summary>
    /// Only KEYS items report an amount; any other type or an unknown item gives -1.
    /// </summary>
    public int GetLeftAmount(VirtualItemData.VirtualItemIds virtualPaymentId)
    {
        VirtualItemConfig virtualItemConfig = GetVirtualItemConfigByVirtualItemId(virtualPaymentId);
        if (virtualItemConfig == null)
        {
            return -1;
        }

        VirtualItemData.VirtualItemTypes virtualItemType = virtualItemConfig.type;
        switch (virtualItemType)
        {
            case VirtualItemData.VirtualItemTypes.KEYS:
                return GetKeysLeftAmount(virtualPaymentId);
            default:
                break;
        }

        return -1;
    }

    /// <summary>
    /// Only KEYS items have a variable cost; every other case returns -1.
    /// </summary>
    public int GetVariableCost(VirtualItemData.VirtualItemIds virtualPaymentId)
    {
        VirtualItemConfig virtualItemConfig = GetVirtualItemConfigByVirtualItemId(virtualPaymentId);
        if (virtualItemConfig == null)
        {
            return -1;
        }

        switch (virtualItemConfig.type)
        {
            case VirtualItemData.VirtualItemTypes.KEYS:
                return GetKeysVariableCost(virtualPaymentId);
            case VirtualItemData.VirtualItemTypes.LOCK:
                return -1;
            default:
                break;
        }

        return -1;
    }

    /// <summary>
    /// Non-positive amounts are ignored; otherwise the coins are taken and the game is saved at
    /// once. The balance is not checked here; HasEnoughHardCoins is the separate test.
    /// </summary>
    public void ConsumeHardCoin(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        Singleton<DordaTo>.Instance.currencyController.DecrementHardCoins(amount);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    public void ConsumeSoftCoin(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        Singleton<DordaTo>.Instance.currencyController.DecrementSoftCoins(amount);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    public bool HasEnoughHardCoins(int requiredCoins)
    {
        return Singleton<DordaTo>.Instance.currencyController.HardCoins >= requiredCoins;
    }

    public bool HasEnoughSoftCoins(int requiredCoins)
    {
        return Singleton<DordaTo>.Instance.currencyController.SoftCoins >= requiredCoins;
    }

    public int GetHardCoinsBalance()
    {
        return Singleton<DordaTo>.Instance.currencyController.HardCoins;
    }

    public int GetSoftCoinsBalance()
    {
        return Singleton<DordaTo>.Instance.currencyController.SoftCoins;
    }

    /// <summary>
    /// Multiplies and rounds up: 25 soft coins at factor 0.25 is 6.25, which becomes 7 hard coins.
    /// </summary>
    public int ConvertSoftCoinToHardCoin(int amount)
    {
        float conversionFactor = GetSoftToHardCurrencyConversionFactor();
        int finalAmount = Mathf.CeilToInt(amount * conversionFactor);

        return finalAmount;
    }

    /// <summary>
    /// Divides by the same factor and rounds down, so 3 hard coins at factor 0.25 give 12 soft
    /// coins. With the -1 fallback factor both conversions come out negative; for example, 10
    /// becomes -10.
    /// </summary>
    public int ConvertHardCoinToSoftCoin(int amount)
    {
        float conversionFactor = GetSoftToHardCurrencyConversionFactor();
        int finalAmount = Mathf.FloorToInt(amount / conversionFactor);

        return finalAmount;
    }

    private float GetSoftToHardCurrencyConversionFactor()
    {
        // Returns -1 as a fallback when the app singleton, its configuration or the store section
        // is missing.
        if (!Singleton<DordaTo>.IsInstanceValid || Singleton<DordaTo>.Instance.configuration == null ||
            Singleton<DordaTo>.Instance.configuration.store == null)
        {
            return -1f;
        }

        return Singleton<DordaTo>.Instance.configuration.store.GetSoftToHardCurrencyConversionFactor();
    }

    private void AddHardCoin(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        Singleton<DordaTo>.Instance.currencyController.IncrementHardCoins(amount);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    private void AddSoftCoin(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        Singleton<DordaTo>.Instance.currencyController.IncrementSoftCoins(amount);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    private void AddPowerUp(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
        VirtualItemConfig virtualItemConfig = GetVirtualItemConfigByVirtualItemId(virtualPaymentId);
        if (virtualItemConfig == null)
        {
            return;
        }

        string powerUpId = virtualItemConfig.id;

        if (string.IsNullOrEmpty(powerUpId) || amount <= 0)
        {
            Debug.LogError("[VirtualPaymetsManager] ERROR Purchase Power Up:  " + virtualPaymentId + " amount: " + amount);
            return;
        }

        // A power-up missing from the saved items is added first and incremented only if that add
        // succeeds. If the add fails, nothing is granted, but the game is still saved.
        if (!Singleton<DordaTo>.Instance.memoryCard.items.powerUps.ExistsPowerUp(powerUpId))
        {
            if (Singleton<DordaTo>.Instance.memoryCard.items.powerUps.AddPowerUp(powerUpId))
            {
                Singleton<DordaTo>.Instance.memoryCard.items.powerUps.IncrementPowerUp(
                    powerUpId, amount);
            }
        }
        else
        {
            Singleton<DordaTo>.Instance.memoryCard.items.powerUps.IncrementPowerUp(powerUpId, amount);
        }

        Singleton<DordaTo>.Instance.SaveGame();

        // Refreshes the in-game power-up UI only while a match singleton exists.
        if (Singleton<SWGame>.IsInstanceValid)
        {
            Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();
        }
    }

    private void AddLife(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
        if (amount <= 0)
        {
            Debug.LogError("[VirtualPaymetsManager] ERROR Purchase Life: " + virtualPaymentId + " amount: " + amount);
            return;
        }

        Singleton<DordaTo>.Instance.healthController.IncrementLives(amount);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    private void AddInfiniteLife(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
        if (amount <= 0)
        {
            Debug.LogError("[VirtualPaymetsManager] ERROR Purchase Life: " + virtualPaymentId + " amount: " + amount);
            return;
        }

        Singleton<DordaTo>.Instance.healthController.BuyInfiniteLives(amount);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    private void AddMoves(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
        if (amount <= 0)
        {
            Debug.LogError("[VirtualPaymetsManager] ERROR Purchase Moves: " + virtualPaymentId + " amount: " + amount);
            return;
        }

        // Moves apply only inside a running match, and the change is not saved. The match's lose
        // condition must be a LoseMoves, because the as-cast gives null for any other kind.
        if (Singleton<Match3Manager>.IsInstanceValid)
        {
            (Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves).RemainingMoves += amount;
        }
    }

    private void AddKeys(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
        if (!Singleton<DordaTo>.IsInstanceValid || !Singleton<BlackBoard>.IsInstanceValid)
        {
            Debug.LogError("[VirtualPaymetsManager] ERROR Purchase Keys: " + virtualPaymentId + " amount: " + amount);
            return;
        }

        PathDrawer pathDrawer = Singleton<MapFSM>.Instance.pathDrawer;
        AbstractLevelButton currentHeroic = pathDrawer.GetCurrentHeroic();

        if (currentHeroic == null)
        {
            return;
        }

        int leftKeys = GetLeftAmount(virtualPaymentId);
    }

    private void RemoveLock(VirtualItemData.VirtualItemIds virtualPaymentId, int amount)
    {
    }

    #region Keys

    /// <summary>
    /// Works on the current heroic level on the map. Level numbers are 1-based while level data is
    /// indexed from 0, hence the minus one.
    /// </summary>
    private int GetKeysLeftAmount(VirtualItemData.VirtualItemIds virtualPaymentId)
    {
        if (!Singleton<MapFSM>.IsInstanceValid || !Singleton<DordaTo>.IsInstanceValid)
        {
            return -1;
        }

        string chapterName = Singleton<MapFSM>.Instance.pathDrawer.name;
        object game = Singleton<DordaTo>.Instance.gameLevels;

        AbstractLevelButton currentHeroic = Singleton<MapFSM>.Instance.pathDrawer.GetCurrentHeroic();
        if (currentHeroic == null)
        {
            return -1;
        }

        int levelIndex = currentHeroic.levelNumber - 1;

        int totalKeysCount = Singleton<DordaTo>.Instance.itemController.GetKeys(chapterName);
        int usedKeys = LevelDataController.GetTotalKeysCount(game, chapterName, levelIndex);

        // Result is the level-data key count minus the keys held for the chapter: 5 and 2 give 3.
        // It goes negative when more keys are held than the level-data count.
        int leftKeys = usedKeys - totalKeysCount;

        return leftKeys;
    }

    /// <summary>
    /// Reads costByKey from the current heroic level's data. It returns -1 when there is no
    /// blackboard, no current heroic level, or no matching level data.
    /// </summary>
    private int GetKeysVariableCost(VirtualItemData.VirtualItemIds virtualPaymentId)
    {
        if (!Singleton<BlackBoard>.IsInstanceValid)
        {
            return -1;
        }

        AbstractLevelButton currentHeroic = Singleton<MapFSM>.Instance.pathDrawer.GetCurrentHeroic();
        if (currentHeroic == null)
        {
            return -1;
        }

        Level level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels,
            Singleton<MapFSM>.Instance.pathDrawer.name, currentHeroic.levelNumber - 1);

        if (level == null)
        {
            return -1;
        }

        return level.costByKey;
    }

    #endregion

    #region SoftGates

    /// <summary>
    /// levelNumber is 1-based. The method returns the level's quantityKey, or -1 for an empty
    /// chapter name, a missing app singleton, or an unknown level.
    /// </summary>
    public int GetSoftGateCost(string chapterName, int levelNumber)
    {
        if (string.IsNullOrEmpty(chapterName) || !Singleton<DordaTo>.IsInstanceValid)
        {
            return -1;
        }

        Level level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels,
            chapterName, levelNumber - 1);

        if (level == null)
        {
            return -1;
        }

        return level.quantityKey;
    }

    /// <summary>
    /// Removes the gate at index levelNumber - 1 from the chapter's coreMemories progression, adds
    /// one key for the chapter, then saves. No coins are charged here.
    /// </summary>
    public void AddSoftGate(string chapterName, int levelNumber)
    {
        if (string.IsNullOrEmpty(chapterName) || !Singleton<DordaTo>.IsInstanceValid)
        {
            return;
        }

        Singleton<DordaTo>.Instance.memoryCard.progression.RemoveGate(chapterName, "coreMemories", levelNumber - 1);
        Singleton<DordaTo>.Instance.itemController.AddKey(chapterName);
        Singleton<DordaTo>.Instance.SaveGame();
    }

    #endregion
}
