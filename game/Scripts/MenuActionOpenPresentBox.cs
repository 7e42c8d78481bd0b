/*
 * Opens the present box through MyPageManager's button handler, and does nothing when no
 * MyPageManager exists.
 */
using UnityEngine;

public class MenuActionOpenPresentBox : MenuAction
{
	public override void Act()
	{
        if (MyPageManager.instance != null)
        {
            MyPageManager.instance.PresentButtonTap(null);
        }
    }
}
