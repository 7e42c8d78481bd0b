/*
 * Loads the sugoroku stage master table and expands it to a full run of stages with maps. Load
 * first loads the map and round bonus tables, then parses the stage file and calls MakeData.
 * MakeData fills gaps in the numbering, picks a map for each stage and applies the round bonuses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SugorokuStageTable : MasterTableBase< SugorokuStageTableData>
{
	MapTable _maps;
	SugorokuRoundBonus _bonus;
	public SugorokuStageTable() { }

	static readonly string FilePath = "GameLand/Sugoroku/SugorokuStageData";

	protected List<SugorokuStageTableData> debugs = new List<SugorokuStageTableData>();

	public List<SugorokuStageTableData> DebugData { get { return debugs; } }

	public void Load() {
		_maps = new MapTable();
		_maps.Load();
		_bonus = new SugorokuRoundBonus();
		_bonus.Load();
		Load( FilePath );
		MakeData();
	}

	/// <summary>
	/// Each line is split at its first comma into two values, so the header must have exactly two
	/// columns. An empty value is taken from the same column of the previous row, and rows with a
	/// negative no go to the debug list.
	/// </summary>
	protected override void ParseLine(string line, string[] headerElements) {
		if (line.Length == 0) { // empty
			return;
		}
		string[] param = new string[2];
		line = line.Replace("\"", string.Empty);
		var commaIndex = line.IndexOf(",");
		if ( commaIndex < 0 ) {
			Debug.LogWarning( string.Format( "can't load: {0}",line ) );
			return;
		}
		param[0] = line.Substring(0, commaIndex);
		param[1] = line.Substring(commaIndex+1);

		if ( param.Length != headerElements.Length ) {
			Debug.LogWarning( string.Format( "can't load: {0}",line ) );
			return;
		}
		Dictionary<string,string> d = new Dictionary<string, string>();
		for ( int i = 0; i < param.Length; ++i ) {
			if( prev.Count > 0 && param[i].Length == 0 ) {
				param[i] = prev[headerElements[i]];
			}
			d.Add( headerElements[i], param[i] );
		}
		var data = new SugorokuStageTableData();
		data.Load( d );
		if (data.no < 0) { // デバッグ要素
			debugs.Add( data );
		} else {
			this.masters.Add( data );
		}
		prev = d;
	}

	/// <summary>
	/// Each listed stage fills the numbers up to the next listed stage with copies of its map
	/// pattern, and the last one fills up to 49. For example, stages 1 and 5 produce 2 to 4 from
	/// stage 1 and 6 to 49 from stage 5, and then 50 is added as a copy of 49.
	/// </summary>
	public void MakeData() {
		masters.Sort( (a,b) => a.no - b.no );
		List<SugorokuStageTableData> addedList = new List<SugorokuStageTableData>();
		for (int i = 0; i < masters.Count && i < 50; i++) {
			var stage = masters[i];
			SetMapData(stage);
			int no = 50;
			if(i < masters.Count - 1){ //次の
				no = masters[i+1].no;
			}
			//ラウンド分追加
			for (int j = stage.no+1 ; j < no; ++j){
				SugorokuStageTableData data = new SugorokuStageTableData();
				data.no = j;
				data.CopyParam(stage);
				SetMapData(data);
				addedList.Add(data);
			}
		}
		masters.AddRange(addedList);
		masters.Sort( (a,b) => a.no - b.no );
		var lastStage = masters[masters.Count - 1];
		if(lastStage.no != 50){
			SugorokuStageTableData data = new SugorokuStageTableData();
			data.no = lastStage.no+1;
			data.CopyParam(lastStage);
			SetMapData(data);
			masters.Add(data);
		}
		foreach (SugorokuRoundBonusData bonus in _bonus.All)
		{
			if (bonus.no == 0)
			{
				continue;
			}
			if (All.Count < bonus.no)
			{
				break;
			}
			// bonus.no is 1-based, so bonus 3 goes to the third entry; bonus 0 is skipped, and the
			// loop stops at the first bonus past the end of All.
			All[ bonus.no - 1 ].mapData.roundNumberBonus = bonus.roundNumberBonus;
		}


	}

	public void SetMapData(SugorokuStageTableData table){
		// Seeding with no + 1000 makes the choice repeatable: stage 7 always uses seed 1007 and
		// gets the same map.
		UnityEngine.Random.seed = table.no + 1000;
		string[] patern = table.mapPatern.Split (new char[]{ ',' });
		if(patern.Length == 0){
			return;
		}
		string selected = patern[UnityEngine.Random.Range(0, patern.Length)];
		// A dash gives a range: "4-6" gives min 4 and max 6, and integer Random.Range returns 4 or
		// 5. The 1-based result then becomes a zero-based map index, and a parse failure or a zero
		// leaves index 0.
		string[] mapNos = selected.Split(new char[]{ '-' });
		int mapNo = 0;
		try{
			if(mapNos.Length == 1){
				mapNo = int.Parse(mapNos[0]);
			}else{
				//ランダム要素あり
				int min = int.Parse(mapNos[0]);
				int max = int.Parse(mapNos[0]);
				foreach(string random in mapNos){
					int i = int.Parse(random);
					if(min > i){
						min = i;
					}else if(max < i){
						max = i;
					}
				}
				mapNo = UnityEngine.Random.Range(min,max);
			}
			if(mapNo > 0){
				mapNo--;
			}else{
				Debug.LogError("Sugoroku Stage MapNo is Error. " + table.mapPatern);
			}
		}catch(Exception){
			Debug.LogError("Sugoroku Stage Parse Error. " + table.mapPatern);
		}

		MapTableData mapData = new MapTableData();
		mapData.no = table.no;
		mapData.CopyParam(_maps.All[mapNo]);
		table.mapData = mapData;
	}





}
