/*
 * Opens a panel of real-money terra purchase buttons unless a parental lock value is set, labels
 * each button from ShopDataManager's parallel product arrays, and wires it by method name to one
 * of the BuyTerra_ handlers. A handler passes its index to BuyTerra, which checks it against the
 * product list and starts the store purchase. After a purchase, OnTerraPurchased refreshes the hub
 * labels and closes the panel.
 */
using System;
using UnityEngine;

public class MyPageTerraPurchaser : MonoBehaviour 
{
	public UIPanel panelTerraButtons;
	public UIButton[] terraButtons;
	
	public RunForMoneyDialogBox genericDialogBox;
	
	public void StartTerraPurchasePanel( object sender )
	{
		string parentalLock = PlayerData.instance.parentalLockVal;
		if (string.IsNullOrEmpty(parentalLock))
		{
			panelTerraButtons.BringIn();
			UpdateButtonDisplays();
			AudioManager.OneShot( "GUIListSelect" );
		}
		else
		{
			AudioManager.OneShot( "GUIWarning" );
		}
	}
	
	private void UpdateButtonDisplays()
	{
		if( terraButtons != null )
		{
			string formatStr = Language.Get( "MyPageTerraBtnFormat", "ShopUI" );
			string formatStrBonus = Language.Get( "MyPageTerraBonusBtnFormat", "ShopUI" );

			string[] terraBtnStrs = new string[ ShopDataManager.realMoneyProductIdentifiers.Length ];
			for( int i = 0; i < terraBtnStrs.Length; i++ )
			{
				// Products with a bonus use the bonus format, which also takes the bonus amount.
				if( ShopDataManager.realMoneyProductTerraBonus[i] > 0 )
				{
					// bonus
					terraBtnStrs[i] = String.Format( formatStrBonus, ShopDataManager.realMoneyProductTerraAmounts[i], ShopDataManager.realMoneyProductTerraBonus[i] );
				}
				else
				{
					terraBtnStrs[i] = String.Format( formatStr, ShopDataManager.realMoneyProductTerraAmounts[i] );
				}

				// Buttons beyond the product count keep their old text and handler; products
				// beyond the button count get no button.
				if( terraButtons.Length > i )
				{
					terraButtons[ i ].Text = terraBtnStrs[ i ];
					terraButtons[ i ].scriptWithMethodToInvoke = this;
					terraButtons[ i ].methodToInvoke = "BuyTerra_" + i.ToString();
				}
			}
			
		}
	}


	private void BuyTerra( int ix )
	{
		if( 0 <= ix &&  ix < ShopDataManager.realMoneyProductIdentifiers.Length )
		{
 			string productName = ShopDataManager.realMoneyProductIdentifiers[ix];
			AudioManager.OneShot( "GUIListSelect" );
			IAPManager.instance.BuyAppStoreProduct( productName );
		}

	}
	
	/// <summary>
	/// Handlers exist for indices 0 through 6, matching the names built in UpdateButtonDisplays.
	/// </summary>
	public void BuyTerra_0( object sender ) { BuyTerra( 0 ); }
	public void BuyTerra_1( object sender ) { BuyTerra( 1 ); }
	public void BuyTerra_2( object sender ) { BuyTerra( 2 ); }
	public void BuyTerra_3( object sender ) { BuyTerra( 3 ); }
	public void BuyTerra_4( object sender ) { BuyTerra( 4 ); }
	public void BuyTerra_5( object sender ) { BuyTerra( 5 ); }
	public void BuyTerra_6( object sender ) { BuyTerra( 6 ); }

	public void BuyTerra_Cancel( object sender )
	{
		AudioManager.OneShot( "GUICancel" );
		panelTerraButtons.Dismiss();
	}

	public void OnTerraPurchased()
	{
		MyPageManager myPageManager = GameObject.FindObjectOfType<MyPageManager>();
		if( myPageManager != null )
		{
			myPageManager.DisplayInfo();
		}
		
		panelTerraButtons.Dismiss();
	}
}
