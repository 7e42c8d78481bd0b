/*
 * Hides the gashapon screen when a GashaponManager is present, and otherwise does nothing.
 */
using UnityEngine;

public class MenuActionCloseRaffle : MenuAction
{
	public override void Act()
	{
        GashaponManager gm = FindObjectOfType<GashaponManager>();
        if (gm != null)
        {
            gm.Hide();
        }
	}
}
