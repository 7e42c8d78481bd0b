using UnityEngine;
using System.Collections;

[AddComponentMenu("RfM - Actions/Try Point Modification/Affect Secondary Multiplier")]
public class ActionAffectSecondaryMultiplier : Action {

		public float multiplierValueMod;
		public bool showMessage;
		public float delayTime; // (Delay before message)
		public bool setInsteadOfAdding = true;
		private float appliedValue;

    public override void Act (Agent subject)
    {
				// The multiplier changes at once; the message shows only when showMessage is on.
				appliedValue = Stage.instance.AffectSecondaryTPMultiplier(multiplierValueMod, setInsteadOfAdding);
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
			// The message shows the value set in Act, after any delay.
			float newValue = appliedValue;
						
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
