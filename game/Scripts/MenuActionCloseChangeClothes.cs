/*
 * Closes the change-clothes screen by calling its back button handler with no sender, and does
 * nothing if that screen is not present.
 */
using UnityEngine;

public class MenuActionCloseChangeClothes : MenuAction
{
	public override void Act()
	{
        ChangeClothesManager ccm = FindObjectOfType<ChangeClothesManager>();
        if (ccm != null)
        {
            ccm.BackButtonTapped(null);
        }
	}
}
