using UnityEngine;

public class SugorokuEnteredButton : CasinoButton {
	public bool isPrev;
	public SugorokuSelectManager mgr;

	float enterTime;
	float _updateTime;
	
	bool start;

	/// <summary>
	/// Calls back into the manager so button visibility is correct on every enable.
	/// </summary>
	void OnEnable()
	{
		img.sprite = off;
		enterTime = 0f;
		start = false;
		_updateTime = 0f;
		mgr.CheckButton();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (!start) {
			return;
		}

		var diff = Time.realtimeSinceStartup - enterTime;
		
		// The stages moved grow with hold time at about 1.5 stages per second. It is 0 for the first
		// 0.67s, so a press that is only tapped moves just the one stage from Enter.
		int pos = Mathf.FloorToInt(diff * 1.5f) - (int)_updateTime;
		
		if (pos <= 0) {
			return;
		}
		_updateTime += pos;

		if (isPrev) {
			mgr.PrevStage(pos);
		}else {
			mgr.NextStage(pos);
		}
	}
	public override void Off()
	{
		img.sprite = off;
		enterTime = 0f;
		_updateTime = 0f;
		start = false;
	}

	public override void On()
	{
		img.sprite = on;
		AudioManager.OneShot(audioName);
	}

	/// <summary>
	/// Moves one stage immediately and starts the hold timer that Update reads.
	/// </summary>
	public void Enter()
	{
		_updateTime = 0f;
		enterTime = Time.realtimeSinceStartup;
		start = true;

		if (isPrev) {
			mgr.PrevStage(1);
		}else {
			mgr.NextStage(1);
		}
	}

	public void Up()
	{
		_updateTime = 0f;
		enterTime = 0f;
		start = false;
	}
}
