/*
 * Connects four radio tabs, two blue and two orange, to pairs of RankingManagers. Start makes each
 * tab invoke a method on this object by name. Each handler dismisses its sibling's panel, brings
 * in its own panel and asks its manager for board data.
 */
using UnityEngine;

public class RankingGUIManager : MonoBehaviour {

	public RankingManager blueTab1RankingManager;
	public RankingManager blueTab2RankingManager;
	public RankingManager orangeTab1RankingManager;
	public RankingManager orangeTab2RankingManager;

	public UIRadioBtn blueTab1;
	public UIRadioBtn blueTab2;
	public UIRadioBtn orangeTab1;
	public UIRadioBtn orangeTab2;

	void Start(){
		blueTab1.scriptWithMethodToInvoke = this;
		blueTab2.scriptWithMethodToInvoke = this;
		orangeTab1.scriptWithMethodToInvoke = this;
		orangeTab2.scriptWithMethodToInvoke = this;
		
		// These strings must match the handler method names below. Renaming a handler without
		// updating its string breaks that tab.
		blueTab1.methodToInvoke = "BlueTab1";
		blueTab2.methodToInvoke = "BlueTab2";
		orangeTab1.methodToInvoke = "OrangeTab1";
		orangeTab2.methodToInvoke = "OrangeTab2";
   	}

   	private void BlueTab1()
   	{
		blueTab2RankingManager.panel.Dismiss();
    	blueTab1RankingManager.panel.BringIn();
		// RetrieveBoardData has its own throttle, so switching tabs quickly may show the earlier
		// rows without a new fetch.
		blueTab1RankingManager.RetrieveBoardData();		
	}
   	private void BlueTab2()
    {
		blueTab1RankingManager.panel.Dismiss();
    	blueTab2RankingManager.panel.BringIn();
		blueTab2RankingManager.RetrieveBoardData();		
    }

   	void OrangeTab1()
   	{
		orangeTab2RankingManager.panel.Dismiss();
    	orangeTab1RankingManager.panel.BringIn();
		orangeTab1RankingManager.RetrieveBoardData();		
	}
   	void OrangeTab2()
    {
		orangeTab1RankingManager.panel.Dismiss();
    	orangeTab2RankingManager.panel.BringIn();
		orangeTab2RankingManager.RetrieveBoardData();		
    }

}
