/*
 * Help dialog that redraws when shown and releases the manager's menu lock while paging stays
 * within the image list.
 */
using UnityEngine;

public class SugorokuHelp : CasinoHelpDialog
{
    private void OnEnable()
    {
        SetView();
    }

    public override void Next()
    {
        this._current++;
        if (this.imageList.Count - 1 >= this._current)
        {
            SugorokuManager.Instance.menuLock = false;
        }
        this.SetView();
    }
}
