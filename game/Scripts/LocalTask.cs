/*
 * Holds one task's stat costs, stat and currency rewards, and item reward ids, copied from a
 * server task by CopyServerData. LocalExecute and LocalExecuteToPresentBox apply the costs and
 * then the rewards to PlayerData.instance, then save the player data to PlayerPrefs. The
 * present-box path routes currencies and items into the present box with a reason; the other path
 * adds them directly. rewardText picks one reward to display.
 */
using System;
using System.Collections.Generic;
using Roar.DomainObjects;

/// <summary>
/// The attribute lets the runtime's binary formatter store whole instances, including the reward id
/// array.
/// </summary>
[Serializable]
public class LocalTask
{
    public String iKey;
    public String name;

    public int staminaCost;
    public int stealthCost;
    public int speedCost;
    public int lunaCost;
    public int terraCost;

    public int staminaReward;
    public int stealthReward;
    public int speedReward;
    public int expReward;
    public int terraReward;
    public int lunaReward;

    /// <summary>
    /// CopyServerData always sets this to an array, which is empty when the server task grants no
    /// items; a default-constructed task leaves it null.
    /// </summary>
    public String[] itemRewardIds;

    public LocalTask()
    {

    }

    /// <summary>
    /// Luna wins over Terra, and Terra over items, so only one reward is described; for example,
    /// lunaReward 0 and terraReward 50 gives "50 " followed by the localized "Terra".
    /// </summary>
    public string rewardText
    {
        get
        {
            if (this.lunaReward > 0)
            {
                return (this.lunaReward.ToString() + " " + Language.Get ("Luna", "LoginBonusUI"));
            }
            else if (this.terraReward > 0)
            {
                return (this.terraReward.ToString() + " " + Language.Get("Terra", "LoginBonusUI"));
            }
            else if (this.itemRewardIds.Length > 0)
            {
                // Only the first item is shown; its display text is looked up by appending "_Name"
                // to the item's name in the ItemStrings table.
                return Language.Get(ItemDatabase.Instance.GetItem(this.itemRewardIds[0]).name + "_Name", "ItemStrings");
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Stats and Luna are subtracted as they are, with no lower bound checked here.
    /// </summary>
    private void ExecuteCost()
    {
        PlayerData.instance.speed -= speedCost;
        PlayerData.instance.stamina -= staminaCost;
        PlayerData.instance.stealth -= stealthCost;
        PlayerData.instance.luna -= lunaCost;
        // Terra goes through DecreaseTerra with the cost negated, so a terraCost of 10 passes -10.
        PlayerData.instance.DecreaseTerra(terraCost * -1);
    }

    /// <summary>
    /// Every reward field except expReward is applied here.
    /// </summary>
    private void ExecuteReward()
    {
        PlayerData.instance.speed += speedReward;
        PlayerData.instance.stamina += staminaReward;
        PlayerData.instance.stealth += stealthReward;
        PlayerData.instance.luna += lunaReward;
        // Items are granted one by one in array order after the stats and currencies.
        PlayerData.instance.IncreaseTerra(terraReward, false);

        //Let's assume the server knows better than we do and doesn't set bad data... "Technically" we own it
        if (this.itemRewardIds != null && this.itemRewardIds.Length > 0 )
        {
            for(int i = 0; i < this.itemRewardIds.Length; i++)
            {
                string ikey = this.itemRewardIds[i];
                GrantItem(ikey);            
            }
        }


    }

    /// <summary>
    /// Stats are added directly as in ExecuteReward, but Luna and Terra go to the present box, and
    /// only when positive, each tagged with the reason.
    /// </summary>
    private void ExecuteRewardToPresentBox(string reason)
    {
        PlayerData.instance.speed += speedReward;
        PlayerData.instance.stamina += staminaReward;
        PlayerData.instance.stealth += stealthReward;

        if (lunaReward > 0) {
            PlayerData.instance.GrantPresentBoxCurrency(CurrencyType.Luna, lunaReward, reason, null);
        }
        if (terraReward > 0) {
            PlayerData.instance.GrantPresentBoxCurrency(CurrencyType.Terra, terraReward, reason, null);
        }

        //Let's assume the server knows better than we do and doesn't set bad data... "Technically" we own it
        if (this.itemRewardIds != null && this.itemRewardIds.Length > 0)
        {
            for (int i = 0; i < this.itemRewardIds.Length; i++)
            {
                string ikey = this.itemRewardIds[i];
                GrantPresentBox(ikey, reason);
            }
        }
    }

    /// <summary>
    /// If CreateItemInstance returns null for the key, nothing is added and null is returned;
    /// neither caller uses the return value.
    /// </summary>
    private ItemDataInstance GrantItem(string ikey)
    {
        ItemDataInstance tempItem = ItemDataInstance.CreateItemInstance(ikey);

        if (tempItem != null)
        {
            PlayerData.instance.equipment.AddItemToInventory(tempItem);
        }
        return tempItem;
    }

    /// <summary>
    /// Unlike GrantItem, the new instance is flagged as a newly added present after it is added to
    /// the inventory.
    /// </summary>
    private ItemDataInstance GrantPresentBox(string ikey, string reason)
    {
        ItemDataInstance tempItem = ItemDataInstance.CreateItemInstance(ikey);

        if (tempItem != null) {
            PlayerData.instance.equipment.AddItemToInventory(tempItem);

            tempItem.isNewlyAdded = true;
            tempItem.isPresent = true;
            tempItem.presentReason = reason;
            // The time given comes from the device's local clock, formatted by PlayerData.
            tempItem.presentTimeGiven = PlayerData.instance.GetTimeStringInRoarFormat(System.DateTime.Now);
        }

        return tempItem;
    }

    //We execute locally while we wait for server confirmation, so the player doesn't have to wait
    //Then if its wrong, the server will fix anything, but the player will have had the luxury of the animations & judice until that point
    public void LocalExecute()
    {
        // Costs are applied before rewards; the save comes after both so the stored data reflects
        // the whole task.
        this.ExecuteCost();
        this.ExecuteReward();


        PlayerData.instance.SavePlayerDataToPlayerPrefs();
    }

    //We execute locally while we wait for server confirmation, so the player doesn't have to wait
    //Then if its wrong, the server will fix anything, but the player will have had the luxury of the animations & judice until that point
    public void LocalExecuteToPresentBox(string reason)
    {
        this.ExecuteCost();
        this.ExecuteRewardToPresentBox(reason);


        PlayerData.instance.SavePlayerDataToPlayerPrefs();
    }

    /// <summary>
    /// Builds a LocalTask from a server task: matching costs and rewards fill the flat fields, and
    /// item grants collect into itemRewardIds.
    /// </summary>
    public static LocalTask CopyServerData(Roar.DomainObjects.Task serverTask)
    {
        LocalTask newTask = new LocalTask();

        newTask.iKey = serverTask.ikey;
        newTask.name = serverTask.label;

        //Dealing with costs
        foreach (var cost in serverTask.costs)
        {
            // The exact type is compared, so a subclass of Costs.Stat would not match; item costs
            // fall through and are ignored.
            if (cost.GetType() == typeof(Costs.Stat))
            {
                Costs.Stat stat = (Costs.Stat)cost;
                // Stat keys not listed are dropped, and a repeated key overwrites the earlier
                // value rather than adding to it.
                switch (stat.ikey)
                {
                    case DBField.STAT_SPEED:
                        newTask.speedCost = stat.value;
                        break;
                    case DBField.STAT_STAMINA:
                        newTask.staminaCost = stat.value;
                        break;
                    case DBField.STAT_STEALTH:
                        newTask.stealthCost = stat.value;
                        break;
                    case DBField.STAT_LUNA:
                        newTask.lunaCost = stat.value;
                        break;
                    case DBField.STAT_TERRA:
                        newTask.terraCost = stat.value;
                        break;
                    default:
                        break;
                }
            }
            else if (cost.GetType() == typeof(Costs.Item))
            {
            }
        }

        //Dealing with rewards
        List<String> idList = new List<string>();
        foreach (var reward in serverTask.rewards)
        {
            if (reward.GetType() == typeof(Modifiers.GrantStat))
            {
                Modifiers.GrantStat stat = (Modifiers.GrantStat)reward;
                switch (stat.ikey)
                {
                    case DBField.STAT_SPEED:
                        newTask.speedReward = stat.value;
                        break;
                    case DBField.STAT_STAMINA:
                        newTask.staminaReward = stat.value;
                        break;
                    case DBField.STAT_STEALTH:
                        newTask.stealthReward = stat.value;
                        break;
                    case DBField.STAT_LUNA:
                        newTask.lunaReward = stat.value;
                        break;
                    case DBField.STAT_TERRA:
                        newTask.terraReward = stat.value;
                        break;
                    //pretty sure we don't want to grant logins client side, so disabled
                    case DBField.STAT_TOTAL_DAILY_LOGIN:
                        // Daily login rewards are read but not copied into any field.
                        break;
                    default:
                        break;
                }
            }
            else if (reward.GetType() == typeof(Modifiers.GrantXp))
            {
                Modifiers.GrantXp grantXpMod = (Modifiers.GrantXp)reward;
                // Each GrantXp overwrites expReward, so only the last one counts.
                newTask.expReward = grantXpMod.value;
            }
            else if (reward.GetType() == typeof(Modifiers.GrantItem))
            {
                Modifiers.GrantItem grantItemMod = (Modifiers.GrantItem)reward;
                // Item ids keep server order and may repeat, and each repeat grants another item.
                idList.Add(grantItemMod.ikey);
            }
        }
        // The array is built even when empty, so itemRewardIds is never null after this copy.
        newTask.itemRewardIds = idList.ToArray ();

        return newTask;
    }

}
