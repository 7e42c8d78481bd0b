/*
 * Runs a one-item gashapon draw for the tutorial: the first award flag that is set picks a fixed
 * item key, chosen by isM, and that one-entry list goes to GashaponManager.TerraGashapon.
 */
using UnityEngine;

public class MenuActionDoRaffle : MenuAction
{
    public bool awardTutorialHair;
    public bool awardTutorialTop;
    public bool awardTutorialBottom;
    /// <summary>
    /// Kept between calls, so if no award flag is set, TerraGashapon gets the value left from an
    /// earlier call, or null on the first call.
    /// </summary>
    string[] possibleRewardIkeys;
    
	public override void Act()
	{
        bool isM = PlayerData.instance.characterIsMale;
        
        // Flags are checked in the order hair, top, bottom, so when several are set only the first
        // takes effect.
        if (awardTutorialHair)
        {
            possibleRewardIkeys = new string[] {
                isM ? "hair041soft73orange"
                : "hair019bobmeshbrown"
            };
        }
        else if (awardTutorialTop)
        {
            possibleRewardIkeys = new string[] {
                isM ? "tops027downjacketagray"
                : "tops052knitsweaterblue"
            };
        }
        else if (awardTutorialBottom)
        {
            possibleRewardIkeys = new string[] {
                isM ? "bottoms067jerseyblue"
                : "bottoms041buggypantsblue"
            };
        }
        
        GashaponManager gashaponManager = FindObjectOfType<GashaponManager>();
        if (gashaponManager != null)
        {
            gashaponManager.TerraGashapon(true, 1, possibleRewardIkeys, false);
        }
	}
}
