/*
 * Closes the shop through its back button handler with no sender, and does nothing when no
 * ShopManager is found.
 */
using UnityEngine;

public class MenuActionCloseShop : MenuAction
{
	public override void Act()
	{
        ShopManager sm = FindObjectOfType<ShopManager>();
        if (sm != null)
        {
            sm.BackButtonTapped(null);
        }
	}
}
