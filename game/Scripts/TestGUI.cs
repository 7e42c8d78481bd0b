/*
 * Debug menu for setting up a sugoroku game before loading it. Start sets a 15 minute time, the
 * Sugoroku casino and the Random stage. OnGUI redraws a grid of buttons and labels on every GUI
 * pass. The buttons add or reset the player's coins, move coins into the bet held in
 * SugorokuGameData, set the time and choose the stage name. START loads the Sugoroku level.
 */
using UnityEngine;

public class TestGUI : MonoBehaviour
{
	GUIStyle style;

	string jsonMapData = "{\"rowSize\":9,\"colSize\":9,\"mapData\":["
			+" 32, 32, 50, 10, 50,  0, 13, 22, 32,"
			+" 20,  0,  3,  0, 32,  0, 21,  0, 12,"
			+" 50,  0,  0,  0, 50, 10, 30, 11, 23,"
			+" 32,  0,  0,  0, 20,  0, 10,  0,  0,"
			+" 50, 10, 50, 32,  2, 10, 50, 10,  1,"
			+"  0,  0, 10,  0, 20,  0,  0,  0, 30,"
			+" 23, 11, 30, 10, 50,  0,  0,  0, 10,"
			+" 12,  0, 21,  0, 20,  0,  0,  0, 20,"
			+" 31, 22, 13,  0,  1, 10, 20, 10, 30],"
			+"\"player\":[0,0],\"hunterCount\":1,\"hunter\":[ 0, 4]}";

	void Start () {
		SugorokuGameData.instance.time = 15;
		SugorokuGameData.instance.casinoName = "Sugoroku";
		SugorokuGameData.instance.stageName = "Random";
		style = new GUIStyle();
		style.fontSize = 32;
	}

	void Update() {

	}

	void OnGUI(){
		// Buttons are w by h with a gap of m, so each one moves x right by 272, and each new row
		// moves y down by 144 and resets x to 0.
		float w = 256;
		float h = 128;
		float m = 16;
		float x = 0;
		float y = 0;

		if (GUI.Button(new Rect(x, y, w, h), "START")) {
			LevelLoader.LoadLevel("Sugoroku");
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "###MyPage###")) {
			LevelLoader.LoadLevel("MyPage");
		}

		x += w+m;
		// The labels stack 32 pixels apart in the third column, matching the 32-point font set in
		// Start.
		GUI.Label(new Rect(x,y,w,h),"所持コイン　: "+PlayerData.instance.coin,style);
		GUI.Label(new Rect(x,y+32,w,h),"BET枚数　: "+SugorokuGameData.instance.coin,style);
		GUI.Label(new Rect(x,y+64,w,h),"逃走時間(分)　: "+SugorokuGameData.instance.time,style);
		string name = "選択マップ　: "+SugorokuGameData.instance.stageName;
		GUI.Label(new Rect(x,y+96,w,h),name,style);

		y += h+m;
		x = 0;
		if (GUI.Button(new Rect(x, y, w, h), "100枚追加")) {
			PlayerData.instance.IncreaseCoin(100);
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "500枚追加")) {
			PlayerData.instance.IncreaseCoin(500);
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "コインリセット")) {
			PlayerData.instance.SetCoin(0);
		}


		y += h+m;
		x = 0;
		// Each bet button acts only when the player holds at least that amount; it then calls
		// DecreaseCoin with the negated amount and adds the amount to SugorokuGameData.coin.
		if (GUI.Button(new Rect(x, y, w, h), "100枚BET追加")) {
			if(PlayerData.instance.coin >= 100){
				PlayerData.instance.DecreaseCoin(-100);
				SugorokuGameData.instance.coin += 100;
			}
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "200枚BET追加")) {
			if(PlayerData.instance.coin >= 200){
				PlayerData.instance.DecreaseCoin(-200);
				SugorokuGameData.instance.coin += 200;
			}
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "500枚BET追加")) {
			if(PlayerData.instance.coin >= 500){
				PlayerData.instance.DecreaseCoin(-500);
				SugorokuGameData.instance.coin += 500;
			}			
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "1000枚BET追加")) {
			if(PlayerData.instance.coin >= 1000){
				PlayerData.instance.DecreaseCoin(-1000);
				SugorokuGameData.instance.coin += 1000;
			}
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "BETリセット")) {
			// Gives the whole current bet back to the player through IncreaseCoin before setting
			// it to zero.
			PlayerData.instance.IncreaseCoin(SugorokuGameData.instance.coin);
			SugorokuGameData.instance.coin = 0;
		}

		y += h+m;
		x = 0;
		// Time buttons overwrite the minutes instead of adding to them; the label shows the new
		// value on the next GUI pass.
		if (GUI.Button(new Rect(x, y, w, h), "15分")) {
			SugorokuGameData.instance.time = 15;
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "20分")) {
			SugorokuGameData.instance.time = 20;
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "25分")) {
			SugorokuGameData.instance.time = 25;
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "30分")) {
			SugorokuGameData.instance.time = 30;
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "配信マップ(テスト)")) {
			SugorokuGameData.instance.casinoName = "Sugoroku";
			SugorokuGameData.instance.stageName = "JSON";
		}

		y += h+m;
		x = 0;
		if (GUI.Button(new Rect(x, y, w, h), "簡単マップ")) {
			SugorokuGameData.instance.casinoName = "Sugoroku";
			SugorokuGameData.instance.stageName = "Easy";
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "ランダムマップ")) {
			SugorokuGameData.instance.casinoName = "Sugoroku";
			SugorokuGameData.instance.stageName = "Random";
		}
		x += w+m;
		// The three sized random map buttons set the same casino and stage values as the plain
		// random map button.
		if (GUI.Button(new Rect(x, y, w, h), "ランダムマップ(小)")) {
			SugorokuGameData.instance.casinoName = "Sugoroku";
			SugorokuGameData.instance.stageName = "Random";
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "ランダムマップ(中)")) {
			SugorokuGameData.instance.casinoName = "Sugoroku";
			SugorokuGameData.instance.stageName = "Random";
		}
		x += w+m;
		if (GUI.Button(new Rect(x, y, w, h), "ランダムマップ(大)")) {
			SugorokuGameData.instance.casinoName = "Sugoroku";
			SugorokuGameData.instance.stageName = "Random";
		}


	}
}
