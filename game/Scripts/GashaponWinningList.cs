using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Result dialog of a ten-draw raffle: the prizes' names, one per line, and an Ok button. The
/// callback gets the tapped button's index.
/// </summary>
public class GashaponWinningList : RunForMoneyDialogBox
{
	public IEnumerator DoDialog(float timeout, List<ItemData> items, System.Action<int> f)
	{
		List<string> names = new List<string>();
		if (items != null)
		{
			foreach (ItemData item in items)
			{
				if (item != null)
				{
					names.Add(item.localizedItemName);
				}
			}
		}

		yield return StartCoroutine(DoDialog(timeout,
			string.Empty,
			string.Join("\n", names.ToArray()),
			new string[] { Language.Get("Ok", "CommonStrings") },
			f));
	}
}
