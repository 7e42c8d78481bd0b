/*
 * Loads the map table and turns each row's settings into concrete values. Raw table values stay in
 * backing fields and are read back through the *Def properties. The plain properties resolve them:
 * a negative value N means a random pick from 1 to |N|, drawn from a generator reseeded with the
 * row's seed, so repeated reads of one row give the same value. A seed that is not an integer
 * switches the row to JSON mode, where the hunter count comes from jsonMapData. CopyParam copies
 * raw values between rows, while SaveData stores resolved values and LoadData restores them as raw
 * ones.
 */
using UnityEngine;

public class MapTable : MasterTableBase<MapTableData>{
	private static readonly string FilePath = "GameLand/Sugoroku/SugorokuMapData";

	public void Load()
	{
		Load(FilePath);
	}
}


public class MapTableData : MasterBase
{
	/// <summary>
	/// Integer form of seed, set only when seed parses; GetSeed returns it, or no + 1000 when it is
	/// -1.
	/// </summary>
	int _seedNum;
	string _seed;
	int _hunter;
	int _mapSize;
	int _firstClearBonus;
	int _roundNumberBonus;
	int _up;
	int _up2;
	int _up5;
	int _up10;
	int _down;
	int _down2;
	int _down5;
	int _down10;
	int _addHunter;
	int _levelUp;
	int _levelDown;
	int _sonar;
	int _netGun;
	int _sleep;
	int _getCoin;
	int _getCoin2;
	int _replayDice;

	/// <summary>
	/// Base for GetURL, which appends the seed and ".json".
	/// </summary>
	static string DATA_URL = "http://casino-data.example/Casino/Sugroku/";

	/// <summary>
	/// Row number, used by GetSeed when _seedNum is -1 and by GetRoundNumberBonus.
	/// </summary>
	public int no { get; set; }
	/// <summary>
	/// True when the last seed assigned could not be parsed as an int; GetHunter then counts
	/// hunters in jsonMapData instead of using the table value.
	/// </summary>
	public bool isJson { get; private set; }
	public MapData jsonMapData { get; set; }

	public string seed{
		get{
			return _seed;
		}
		set{
			_seed = value;
			isJson = false;
			// On a failed parse _seedNum keeps its earlier value, so GetSeed still returns the
			// previous number while isJson is set.
			try{
				_seedNum = int.Parse(_seed);
			}catch{
				isJson = true;
			}
			
		}
	}

	/// <summary>
	/// Hunter count resolved by GetHunter; hunterDef gives the raw table value.
	/// </summary>
	public int hunter{
		get{
			return GetHunter(_hunter);
		}
		private set{
			_hunter = value;
		}
	}
	public int hunterDef{
		get{
			return _hunter;
		}
	}
	/// <summary>
	/// Rounded up to a multiple of 100 by GetMapSize.
	/// </summary>
	public int mapSize{
		get{
			return GetMapSize(_mapSize);
		}
		private set{
			_mapSize = value;
		}
	}
	//テーブルのマスサイズ取得
	public int mapSizeDef{
			get{
				return _mapSize;
			}
	}

	public int firstClearBonus{
			get{
				return GetValue(_firstClearBonus);
			}
			private set{
				_firstClearBonus = value;
			}
		}
	//テーブルの初回クリアボーナス(テーブル上で定義された値)
		public int firstClearBonusDef{
			get{
				return _firstClearBonus;
			}
		}

	/// <summary>
	/// Unlike the other values, this setter is public.
	/// </summary>
	public int roundNumberBonus{
			get{
				return GetRoundNumberBonus(_roundNumberBonus);
			}
			set{
				_roundNumberBonus = value;
			}
		}
	//テーブルの周回ボーナス(テーブル上で定義された値)
		public int roundNumberBonusDef{
			get{
				return _roundNumberBonus;
			}
		}

	/// <summary>
	/// Resolved by GetValue: negatives become a seeded random pick and other values pass through.
	/// The properties below follow the same pattern.
	/// </summary>
	public int up{
		get{
			return GetValue(_up);
		}
		private set{
			_up = value;
		}
	}
	//テーブルの1マス前進の最大値(テーブル上で定義された値)
	public int upDef{
		get{
			return _up;
		}
	}
	public int up2{
		get{
			return GetValue(_up2);
		}
		private set{
			_up2 = value;
		}
	}
	//テーブルの2マス前進の最大値(テーブル上で定義された値)
	public int up2Def{
		get{
			return _up2;
		}
	}
	public int up5{
		get{
			return GetValue(_up5);
		}
		private set{
			_up5 = value;
		}
	}
	//テーブルの5マス前進の最大値(テーブル上で定義された値)
	public int up5Def{
		get{
			return _up5;
		}
	}
	public int up10{
		get{
			return GetValue(_up10);
		}
		private set{
			_up10 = value;
		}
	}
	//テーブルの10マス前進のボーナス(テーブル上で定義された値)
	public int up10Def{
		get{
			return _up10;
		}
	}
	public int down{
		get{
			return GetValue(_down);
		}
		private set{
			_down = value;
		}
	}
	//テーブルの1マス後退のデバフ(テーブル上で定義された値)
	public int downDef{
		get{
			return _down;
		}
	}
	public int down2{
		get{
			return GetValue(_down2);
		}
		private set{
			_down2 = value;
		}
	}
	//テーブルの2マス前後退のデバフ(テーブル上で定義された値)
	public int down2Def{
		get{
			return _down2;
		}
	}
	public int down5{
		get{
			return GetValue(_down5);
		}
		private set{
			_down5 = value;
		}
	}
	//テーブルの5マス後退のデバフ(テーブル上で定義された値)
	public int down5Def{
		get{
			return _down5;
		}
	}
	public int down10{
		get{
			return GetValue(_down10);
		}
		private set{
			_down10 = value;
		}
	}
	//テーブルの10マス後退のデバフ(テーブル上で定義された値)
	public int down10Def{
		get{
			return _down10;
		}
	}
	public int addHunter{
		get{
			return GetValue(_addHunter);
		}
		private set{
			_addHunter = value;
		}
	}
	//テーブルのハンター増加(テーブル上で定義された値)
	public int addHunterDef{
		get{
			return _addHunter;
		}
	}
	public int levelUp{
		get{
			return GetValue(_levelUp);
		}
		private set{
			_levelUp = value;
		}
	}
	//テーブルのレベルアップ(テーブル上で定義された値)
	public int levelUpDef{
		get{
			return _levelUp;
		}
	}
	public int levelDown{
		get{
			return GetValue(_levelDown);
		}
		private set{
			_levelDown = value;
		}
	}
	//テーブルのレベルダウン(テーブル上で定義された値)
	public int levelDownDef{
		get{
			return _levelDown;
		}
	}
	public int sonar{
		get{
			return GetValue(_sonar);
		}
		private set{
			_sonar = value;
		}
	}
	//テーブルのソナー(テーブル上で定義された値)
	public int sonarDef{
		get{
			return _sonar;
		}
	}
	public int netGun{
		get{
			return GetValue(_netGun);
		}
		private set{
			_netGun = value;
		}
	}
	//テーブルの投網デバフ(テーブル上で定義された値)
	public int netGunDef{
		get{
			return _netGun;
		}
	}
	public int sleep{
		get{
			return GetValue(_sleep);
		}
		private set{
			_sleep = value;
		}
	}
	//テーブルのおねむ(テーブル上で定義された値)
	public int sleepDef{
		get{
			return _sleep;
		}
	}
	public int getCoin{
		get{
			return GetValue(_getCoin);
		}
		private set{
			_getCoin = value;
		}
	}
	//テーブルの小メダル(テーブル上で定義された値)
	public int getCoinDef{
		get{
			return _getCoin;
		}
	}
	public int getCoin2{
		get{
			return GetValue(_getCoin2);
		}
		private set{
			_getCoin2 = value;
		}
	}
	//テーブルの大メダル(テーブル上で定義された値)
	public int getCoin2Def{
		get{
			return _getCoin2;
		}
	}
	public int replayDice{
		get{
			return GetValue(_replayDice);
		}
		private set{
			_replayDice = value;
		}
	}
	//テーブルのもう１回振れる(テーブル上で定義された値)
	public int replayDiceDef{
		get{
			return _replayDice;
		}
	}

	/// <summary>
	/// Reseeds Unity's global Random on every call, so each negative value gives a repeatable pick
	/// for this row's seed, and later draws from Random elsewhere continue from that seed. Example:
	/// val -5 gives Random.Range(1, 6), an int from 1 to 5, because the int overload excludes the
	/// upper bound. A val of 0 or 7 is returned unchanged.
	/// </summary>
	int GetValue (int val)
	{
		Random.seed = GetSeed ();
		if (val < 0) {
			val = Mathf.Abs (val);
			return Random.Range (1, val+1);
		}
		return val;
	}

	/// <summary>
	/// JSON rows count the hunters in jsonMapData and give 0 until it is set. Otherwise -1 means
	/// one hunter per 100 squares, at least one: a mapSize of 250 rounds to 300 and gives 3. Other
	/// values go through GetValue.
	/// </summary>
	int GetHunter (int val)
	{
		if (isJson) {
			if (jsonMapData != null) {
				return jsonMapData.GetHunter ().Count;
			} else {
				return 0;
			}
		}
		if (val == -1) {
			int ret = mapSize / 100;
			if (ret < 1) {
				ret = 1;
			}
			return ret;
		}
		return GetValue(val);
	}

	/// <summary>
	/// Rounds the resolved size up to a multiple of 100: 250 gives 300, 300 stays 300 and 0 stays
	/// 0. A raw -450 first picks 1 to 450, so a pick of 123 becomes 200.
	/// </summary>
	int GetMapSize (int val)
	{
		int rnd = GetValue (val);
		int ret = rnd / 100;

		if (rnd % 100 != 0) {
			ret++;
		}
		ret *= 100;
		return ret;
	}

	/// <summary>
	/// A zero bonus on a row whose no is a multiple of 100 pays the row number itself, so no 200
	/// gives 200. A no of 0 also takes this branch and gives 0.
	/// </summary>
	int GetRoundNumberBonus (int val)
	{
		if (val == 0 && no % 100 == 0) {
			return no;
		}
		return GetValue(val);
	}

	public int GetSeed()
	{
		if (_seedNum == -1) {
			return no + 1000;
		}
		return _seedNum;
	}

	/// <summary>
	/// Copies raw *Def values, not resolved ones, so random and -1 entries are resolved again with
	/// this row's own no and seed. no and jsonMapData are not copied. seed goes through its setter,
	/// so isJson is recomputed.
	/// </summary>
	public void CopyParam(MapTableData obj)
	{
	//マップ情報コピー
		seed = obj.seed;//ゲーム用のシード
		hunter = obj.hunterDef;//テーブル上のハンター人数
		mapSize = obj.mapSizeDef;//テーブル上のマス目
		firstClearBonus = obj.firstClearBonusDef;//テーブル上の1周クリアボーナス
		roundNumberBonus = obj.roundNumberBonusDef;

		up = obj.upDef;
		up2 = obj.up2Def;
		up5 = obj.up5Def;
		up10 = obj.up10Def;
	down = obj.downDef;
		down2 = obj.down2Def;
		down5 = obj.down5Def;
		down10 = obj.down10Def;
		addHunter = obj.addHunterDef;
		levelUp = obj.levelUpDef;
		levelDown = obj.levelDownDef;
	//アイテムセットなど
		sonar = obj.sonarDef;
		netGun = obj.netGunDef;
		sleep = obj.sleepDef;
		getCoin = obj.getCoinDef;
		getCoin2 = obj.getCoin2Def;
		replayDice = obj.replayDiceDef;
	}

	/// <summary>
	/// Reports a JSON-mode row whose map data has not been assigned; rows with a numeric seed never
	/// report an error.
	/// </summary>
	public bool IsJSONError ()
	{
		if (isJson) {
			if (jsonMapData == null) {
				return true;
			} else {
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// The nocache value is the current tick count, so each call yields a different query string.
	/// </summary>
	public string GetURL ()
	{
		return DATA_URL + seed + ".json?nocache="+System.DateTime.Now.Ticks.ToString();
	}

	/// <summary>
	/// Writes resolved values, so random entries are fixed at their current outcome. Each key is
	/// GUID + the type's full name + the field name, which LoadData must match exactly.
	/// </summary>
	public void SaveData(string GUID, ES2Writer es2writer)
	{
		es2writer.Write(no,GUID + GetType().FullName + "no");
		es2writer.Write(seed,GUID + GetType().FullName + "seed");
		es2writer.Write(hunter,GUID + GetType().FullName + "hunter");
		es2writer.Write(mapSize,GUID + GetType().FullName + "mapSize");
		es2writer.Write(firstClearBonus,GUID + GetType().FullName + "firstClearBonus");
		es2writer.Write(roundNumberBonus,GUID + GetType().FullName + "roundNumberBonus");
		es2writer.Write(up, GUID + GetType().FullName + "up");
		es2writer.Write(up2,GUID + GetType().FullName + "up2");
		es2writer.Write(up5,GUID + GetType().FullName + "up5");
		es2writer.Write(up10,GUID + GetType().FullName + "up10");
		es2writer.Write(down,GUID + GetType().FullName + "down");
		es2writer.Write(down2,GUID + GetType().FullName + "down2");
		es2writer.Write(down5,GUID + GetType().FullName + "down5");
		es2writer.Write(down10,GUID + GetType().FullName + "down10");
		es2writer.Write(addHunter,GUID + GetType().FullName + "addHunter");
		es2writer.Write(levelUp,GUID + GetType().FullName + "levelUp");
		es2writer.Write(levelDown,GUID + GetType().FullName + "levelDown");
		es2writer.Write(sonar,GUID + GetType().FullName + "sonar");
		es2writer.Write(netGun,GUID + GetType().FullName + "netGun");
		es2writer.Write(sleep,GUID + GetType().FullName + "sleep");
		es2writer.Write(getCoin,GUID + GetType().FullName + "getCoin");
		es2writer.Write(getCoin2,GUID + GetType().FullName + "getCoin2");
		es2writer.Write(replayDice,GUID + GetType().FullName + "replayDice");
	}

	/// <summary>
	/// Restores the saved resolved values into the backing fields, where non-negative values pass
	/// through GetValue unchanged. If a read throws, the error is logged; fields read before it
	/// keep their new values and the rest keep their old ones.
	/// </summary>
	public void LoadData(string GUID, ES2Reader es2reader)
	{
		try{
		no = 					es2reader.Read<int>(GUID + GetType().FullName + "no");
		seed =				es2reader.Read<string>(GUID + GetType().FullName + "seed");
		hunter =			es2reader.Read<int>(GUID + GetType().FullName + "hunter");
		mapSize =			es2reader.Read<int>(GUID + GetType().FullName + "mapSize");
		firstClearBonus = es2reader.Read<int>(GUID + GetType().FullName + "firstClearBonus");
		roundNumberBonus = es2reader.Read<int>(GUID + GetType().FullName + "roundNumberBonus");
		up = 					es2reader.Read<int>(GUID + GetType().FullName + "up");
		up2 = 				es2reader.Read<int>(GUID + GetType().FullName + "up2");
		up5 = 				es2reader.Read<int>(GUID + GetType().FullName + "up5");
		up10 =				es2reader.Read<int>(GUID + GetType().FullName + "up10");
		down = 				es2reader.Read<int>(GUID + GetType().FullName + "down");
		down2 = 			es2reader.Read<int>(GUID + GetType().FullName + "down2");
		down5 = 			es2reader.Read<int>(GUID + GetType().FullName + "down5");
		down10 = 			es2reader.Read<int>(GUID + GetType().FullName + "down10");
		addHunter = 	es2reader.Read<int>(GUID + GetType().FullName + "addHunter");
		levelUp = 		es2reader.Read<int>(GUID + GetType().FullName + "levelUp");
		levelDown = 		es2reader.Read<int>(GUID + GetType().FullName + "levelDown");
		sonar = 			es2reader.Read<int>(GUID + GetType().FullName + "sonar");
		netGun = 			es2reader.Read<int>(GUID + GetType().FullName + "netGun");
		sleep = 			es2reader.Read<int>(GUID + GetType().FullName + "sleep");
		getCoin = 		es2reader.Read<int>(GUID + GetType().FullName + "getCoin");
		getCoin2 =		es2reader.Read<int>(GUID + GetType().FullName + "getCoin2");
		replayDice = 	es2reader.Read<int>(GUID + GetType().FullName + "replayDice");
		}catch(System.Exception e){
			Debug.LogError(e.Message);
		}
	}
}
