/*
 * Adds currency to the player's data, then refreshes the currency label on each screen manager it
 * finds, so any open menu shows the new balance.
 */
using UnityEngine;

public class MenuActionAddCurrency : MenuAction
{
    public CurrencyType currencyType;
    public int amount;
	
	public override void Act()
	{
        // The grant comes first so each UpdateCurrencyText call below reads the new total.
        PlayerData.instance.GrantCurrency(currencyType, amount);
        
        // FindObjectOfType returns only active objects, so managers that are inactive or not
        // loaded are passed over without error.
        MyPageManager mpm = FindObjectOfType<MyPageManager>();
        if (mpm != null)
        {
            mpm.UpdateCurrencyText();
        }
        
        ShopManager shopManager = FindObjectOfType<ShopManager>();
        if (shopManager != null)
        {
            shopManager.UpdateCurrencyText();
        }
        
        GashaponManager gashaponManager = FindObjectOfType<GashaponManager>();
        if (gashaponManager != null)
        {
            gashaponManager.UpdateCurrencyText();
        }
        
        WorldSelectManager wsm = FindObjectOfType<WorldSelectManager>();
        if (wsm != null)
        {
            wsm.UpdateCurrencyText();
        }
        
        ChallengeWorldSelectManager cwsm = FindObjectOfType<ChallengeWorldSelectManager>();
        if (cwsm != null)
        {
            cwsm.UpdateCurrencyText();
        }
	}
}
