/*
 * Keeps the sugoroku time setting between minTime and maxTime and shows it on a number panel;
 * enabling resets it to 15.
 */
using UnityEngine;

public class TimeUICtrl : MonoBehaviour
{
	public CasinoNumbersPanel text;

	public int maxTime;
	public int minTime;

	void OnEnable(){
		SugorokuGameData.instance.time = 15;
		text.SetNumbers(SugorokuGameData.instance.time);
	}

	public void UpTime(int time){
		SugorokuGameData.instance.time += time;
		// Clamped after adding: for example, 28 plus 5 with maxTime 30 gives 30.
		if(SugorokuGameData.instance.time > maxTime){
			SugorokuGameData.instance.time = maxTime;
		}
		text.SetNumbers(SugorokuGameData.instance.time);
	}

	public void DownTime(int time){
		SugorokuGameData.instance.time -= time;
		if(SugorokuGameData.instance.time < minTime){
			SugorokuGameData.instance.time = minTime;
		}
		text.SetNumbers(SugorokuGameData.instance.time);
	}

}
