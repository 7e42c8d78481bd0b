using UnityEngine;

public class BetUICtrl : MonoBehaviour
{
	public CasinoNumbersPanel text;
	public CasinoNumbersPanel coin;
	public GameObject errorPanel;
	int localCoin;
	public int maxBetCoin;
	public int minBetCoin;

	void OnEnable ()
	{
		// Every time the panel opens, the bet resets to 100 coins, whatever was bet before.
		SugorokuGameData.instance.coin = 100;

		// localCoin is the player's balance minus the current bet. If the balance is below 100 the
		// bet stays at 100 but nothing is taken off the displayed balance.
		localCoin = PlayerData.instance.coin;
		if (localCoin >= SugorokuGameData.instance.coin) {
			localCoin -= SugorokuGameData.instance.coin;
		}
		
		ViewText ();

	}

	// Use this for initialization
	void Start ()
	{

	}
	//ベット額アップ
	public void UpBet (int coin)
	{
		// A step that would carry the bet past maxBetCoin is refused.
		if (SugorokuGameData.instance.coin + coin > maxBetCoin) {
			return;
		}

		if (localCoin >= coin) { 
			SugorokuGameData.instance.coin += coin;
			localCoin -= coin;
		}
		
		ViewText ();
	}
	//ダウン
	public void DownBet (int coin)
	{
		if (SugorokuGameData.instance.coin == 0) {
			return;
		}
		SugorokuGameData.instance.coin -= coin;
		// Clamps the bet at minBetCoin. When clamped, only the part actually removed is refunded to localCoin.
		if (SugorokuGameData.instance.coin < minBetCoin) {
			localCoin += Mathf.Max (0, SugorokuGameData.instance.coin + coin - minBetCoin);
			SugorokuGameData.instance.coin = minBetCoin;
		} else {
			localCoin += coin;
		}
	
		ViewText ();
	}

	public void BayCoin (int coin)
	{
	
		ViewText ();
	}

	public bool isBet ()
	{
		if (SugorokuGameData.instance.coin >= minBetCoin) {
			return true;
		}
		return false;
	}

	void ViewText ()
	{
		text.SetNumbers (SugorokuGameData.instance.coin);
		coin.SetNumbers (localCoin);
	}
}
