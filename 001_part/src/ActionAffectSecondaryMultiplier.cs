using UnityEngine;
using System.Collections;

[AddComponentMenu("RfM - Actions/Try Point Modification/Affect Secondary Multiplier")]
public class ActionAffectSecondaryMultiplier : Action {

		public float multiplierValueMod;
		public bool showMessage;
		public float delayTime; // (Delay before message)
		public bool setInsteadOfAdding = true;

    public override void Act (Agent subject)
    {
				// With showMessage false nothing happens at all, not even the multiplier change.
				if(showMessage)
				{
					if(delayTime <= 0)
						ShowMessage();
					else
						StartCoroutine(ShowMessageDelayed());
				}
    }
	
	void ShowMessage()
	{
			// The multiplier changes only here, when the message shows, and after any delay.
			float newValue = Stage.instance.AffectSecondaryTPMultiplier(multiplierValueMod, setInsteadOfAdding);
						
            // In Japanese the value is shown without the "x" suffix.
            string formatX = Language.CurrentLanguage() == LanguageCode.JA ? newValue.ToString() : newValue.ToString()  + "x";
				InGameFormattedAlertView.Display("TryPointsTitle", new string[] { formatX }, 6.0f);

	}
	
	IEnumerator ShowMessageDelayed()
	{
				yield return new WaitForSeconds(delayTime);
				ShowMessage();	
	}
}
