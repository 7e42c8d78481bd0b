/*
 * Opens the shop through MyPageManager when it exists, and otherwise loads the Shop scene on its
 * own.
 */
using UnityEngine;

public class MenuActionOpenShop : MenuAction
{
	public override void Act()
	{
        if (MyPageManager.instance != null)
        {
            MyPageManager.instance.ShopButtonTap(null);
        }
        else
	    {
	        LevelLoader.LoadLevel("Shop");
        }
	}
}
