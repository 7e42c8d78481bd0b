/*
 * Opens the gashapon screen through MyPageManager's button handler, but only when MyPageManager
 * exists.
 */
using UnityEngine;

public class MenuActionOpenRaffle : MenuAction
{
	public override void Act()
	{
        if (MyPageManager.instance != null)
        {
            MyPageManager.instance.GashaponButtonTap(null);
        }
	}
}
