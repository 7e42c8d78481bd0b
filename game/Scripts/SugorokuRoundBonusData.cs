/*
 * Row pairing a stage number with its round bonus; the bonus is read-only outside.
 */
using UnityEngine;

public class SugorokuRoundBonusData : MasterBase
{
	public int no { get; set; }
	public int roundNumberBonus { get; private set; }
}
