/*
 * Table of SugorokuRoundBonusData rows, loaded from a fixed resource path.
 */
using UnityEngine;

public class SugorokuRoundBonus : MasterTableBase<SugorokuRoundBonusData> {

	private static readonly string FilePath = "GameLand/Sugoroku/SugorokuRoundBonus";

	public void Load()
	{
		Load(FilePath);
	}
}
