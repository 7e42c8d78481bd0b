/*
 * Holds a stage number, its map pattern and chosen map; CopyParam copies only the pattern.
 */
using UnityEngine;

public class SugorokuStageTableData : MasterBase
{
	public SugorokuStageTableData() { }

	public int no { get; set; }
	public string mapPatern { get; set; }
	public MapTableData mapData { get; set; }

	public void CopyParam( SugorokuStageTableData obj ) {
		mapPatern = obj.mapPatern;
	}
}
