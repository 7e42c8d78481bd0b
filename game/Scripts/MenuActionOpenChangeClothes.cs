/*
 * Opens change clothes through MyPageManager's button handler when MyPage is loaded, and otherwise
 * loads the ChangeClothes scene directly.
 */
using UnityEngine;

public class MenuActionOpenChangeClothes : MenuAction
{
	public override void Act()
	{
        if (MyPageManager.instance != null)
        {
            MyPageManager.instance.ChangeClothesButtonTap(null);
        }
        else
	    {
	        LevelLoader.LoadLevel("ChangeClothes");
        }
	}
}
