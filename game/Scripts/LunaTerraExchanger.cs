/*
 * Offers an exchange of terra for luna, defined by a local task looked up by a fixed key. Update
 * polls the task database version and reloads the task and reward label whenever it changes. Until
 * a task has loaded, taps only play a warning sound. A tap opens a confirmation dialog. On Yes
 * with enough terra, DoExchange applies the trade, refreshes whichever currency displays exist in
 * the scene and reports the exchange.
 */
using UnityEngine;

public class LunaTerraExchanger : MonoBehaviour {
	public const string taskIKey = "terra_luna_exchange";
	public RunForMoneyDialogBox dialogbox;
	public SpriteText lunaResultLabel;

	private LocalTask exchangeTask = null;
	/// <summary>
	/// The database version the label was last built from. Update compares against it every frame.
	/// </summary>
	private string ver = string.Empty;

    public void OnButtonTapped (object sender)
    {
        // Ignores taps while a dialog is open, so dialogs never stack.
        if ( dialogbox.IsDoingDialog() )
          return;

        if (exchangeTask == null)
        {
          AudioManager.OneShot("GUIWarning");
          return;
        }

        AudioManager.OneShot("GUIListSelect");
        StartCoroutine( dialogbox.DoDialog(
            0f
            ,Language.Get("ExchangeTerraForLunaDlgTitle", "MyPageUI")
            ,string.Format(Language.Get("ExchangeTerraForLunaDlgMsg", "MyPageUI"),exchangeTask.lunaReward.ToString("N0"))
            ,new string[] {
                Language.Get("No", "CommonStrings")
                ,Language.Get("Yes", "CommonStrings")
            }
            ,(obj) => {
                if (obj == 0) {
                    AudioManager.OneShot("GUICancel");
                } else {
                    AudioManager.OneShot("GUIButtonPress");
                    // Checks that terra covers the task's terra cost.
                    if (PlayerData.instance.terra >= exchangeTask.terraCost) {
                    	DoExchange();
                    } else {
                        OpenNotEnoughTerraDialog();
                        AudioManager.OneShot("GUIWarning");
                    }
                }
            }
            ,SpriteText.Anchor_Pos.Middle_Center
            ,SpriteText.Alignment_Type.Center
            ,350, 525)
        );
	}

	private void OpenNotEnoughTerraDialog() {
        StartCoroutine( dialogbox.DoDialog(
            0f
            , Language.Get("NotEnoughTerraDlgTitle", "MyPageUI")
            ,Language.Get("NotEnoughTerraDlgMsg", "MyPageUI")
            ,new string[] {
                Language.Get("Ok", "CommonStrings")
            }
            ,(obj) => {
                AudioManager.OneShot("GUIButtonPress");
            }
            ,SpriteText.Anchor_Pos.Middle_Center
            ,SpriteText.Alignment_Type.Center
            ,350, 525)
        );
    }

    private void DoExchange() {
		// The task is read from the database again at exchange time, rather than taken from
		// exchangeTask.
		var task = LocalTaskDatabase.Instance.GetItem( taskIKey );

		PlayerData.instance.DecreaseTerra( -task.terraCost );
		PlayerData.instance.IncreaseLuna( task.lunaReward );

        // Each currency display is refreshed only if it is present in the loaded scenes.
        MyPageManager myPageManager = FindObjectOfType<MyPageManager>();
        if (myPageManager != null)
        {
            myPageManager.DisplayInfo();
        }

        ShopManager shopMgr = GameObject.FindObjectOfType(typeof(ShopManager)) as ShopManager;
        if (shopMgr != null){
            shopMgr.UpdateCurrencyText();
        }

        GashaponManager gashaponMgr = GameObject.FindObjectOfType(typeof(GashaponManager)) as GashaponManager;
        if (gashaponMgr != null)
        {
            gashaponMgr.UpdateCurrencyText();
        }

        // All three branches make the same report call, so the exchange is reported whichever
        // screen is active.
        if (shopMgr != null)
        {
            GoogleAnalytics.ReportLunaTerraExchange();
        }
        else if (gashaponMgr != null && gashaponMgr.sceneRoot.activeSelf )
        {
            GoogleAnalytics.ReportLunaTerraExchange();
        }
        else
        {
            GoogleAnalytics.ReportLunaTerraExchange();
        }

        StartCoroutine( dialogbox.DoDialog(
            0f
            ,Language.Get("ExchangeTerraForLunaSuccessDlgTitle", "MyPageUI")
            ,Language.Get("ExchangeTerraForLunaSuccessDlgMsg", "MyPageUI")
            ,new string[] {
                Language.Get("Ok", "CommonStrings")
            }
            ,(obj) => {
                AudioManager.OneShot("GUIButtonPress");
            }
            ,SpriteText.Anchor_Pos.Middle_Center
            ,SpriteText.Alignment_Type.Center
            ,350, 525)
        );
	}

	void UpdateLabel() {
		ver = LocalTaskDatabase.Instance.dbVersion;

		var task = LocalTaskDatabase.Instance.GetItem( taskIKey );
		// A failed lookup keeps the previously loaded task, so the old reward stays shown.
		if (task != null) {
			exchangeTask = task;
		}

		if (exchangeTask != null && lunaResultLabel != null) {
			lunaResultLabel.Text = exchangeTask.lunaReward.ToString("N0");
		}
	}
	
	void Start () {
		if (lunaResultLabel != null) {
			// The label stays blank until the first UpdateLabel fills it.
			lunaResultLabel.Text = string.Empty;
		}
	}

	void Update () {
		if (LocalTaskDatabase.Instance.dbVersion != ver) {
			UpdateLabel();
		}
	}
}
