/*
 * Help dialog pages; advancing releases guiLock while the new index is still within imageList.
 */
using UnityEngine;

public class SugorokuStageHelp : CasinoHelpDialog {

	public GameObject guiLock;

	void OnEnable()
	{
		SetView();
	}

	public override void Next()
	{
		_current ++;
		if (imageList.Count - 1 >= _current) {
			guiLock.SetActive(false);
		}
		SetView();
	}
}
