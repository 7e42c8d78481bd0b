/*
 * Hides the present box if one is found, first refreshing the gift badge on MyPageManager.
 */
using UnityEngine;

public class MenuActionClosePresentBox : MenuAction
{
	public override void Act()
	{
        PresentBoxManager pbm = FindObjectOfType<PresentBoxManager>();
        if (pbm != null)
        {
            MyPageManager.instance.UpdateGiftBadge ();
            pbm.Hide();
        }
	}
}
