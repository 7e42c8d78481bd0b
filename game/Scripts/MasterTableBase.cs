/*
 * Loads a CSV text asset from Resources into a list of T records. The first line supplies column
 * names, which MasterBase.Load matches to T's property names. Each later line becomes one T. Blank
 * cells take the value from the previous accepted row.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MasterTableBase < T > where T : MasterBase, new () {
	
	protected List < T > masters;

	protected Dictionary<string, string> prev = new Dictionary<string, string>();
	
	public List < T > All {
		get {
			return this.masters;
		}
	}
	
	public void Load (string filePath) {
		string loadText = ((TextAsset)Resources.Load(filePath, typeof(TextAsset))).text;
		//0x000Dエラー対策 :CSVの改行コード消去とマスターデータ区切りの改行コードの追加  
		loadText = loadText.Trim().Replace("\r", string.Empty) + "\n";  
		List<string> lines = loadText.Split('\n').ToList();
		var headerElements = lines[0].Split(',');
		lines.RemoveAt(0);
		
		//List作成
		this.masters = new List<T>();
		foreach (var line in lines) {
			ParseLine(line, headerElements);
		}
	}
	
	protected virtual void ParseLine (string line, string[] headerElements) {
		var elements = line.Split(',');
		// Any line without a comma counts as blank, so a one-column table loads no rows.
		if (elements.Length == 1) {
			//空行の場合
			return;
		}
		
		if (elements.Length != headerElements.Length) {
			  Debug.LogWarning(string.Format("can't load: {0}", line));
			return;
		}
		
		var param = new Dictionary<string, string>();
		for (var i = 0 ; i < elements.Length ; i++) {
			//データが空欄の場合は前の値を入力する。
			if(prev.Count > 0 && elements[i].Length == 0) {
				// prev holds the last accepted row's map and persists across Load calls. The first
				// row has no fallback, so its blank cells stay empty.
				elements[i] = prev[headerElements[i]];
			}
			param.Add(headerElements[i], elements[i]);
		}

		var master = new T();

		master.Load(param);
		this.masters.Add(master);

		//prev
		prev = param;
	}


}
