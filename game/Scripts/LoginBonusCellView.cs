using UnityEngine;

/// <summary>
/// One day of the login-bonus calendar: its day label and its gift box, closed until the day's
/// bonus is taken. The transforms mark where the bonus thumbnails start and end their flight and
/// where the opening effect plays.
/// </summary>
public class LoginBonusCellView : MonoBehaviour
{
	public SpriteText numberLabel;
	public Transform thumbAniTransformStart;
	public Transform thumbAniTransformEnd;
	public Transform particleEffectTransform;

	/// <summary>
	/// Box shown while the day is not taken yet / once it has been taken.
	/// </summary>
	public GameObject closedBox;
	public GameObject openedBox;

	/// <summary>
	/// Shows entry's day; opened shows the box as already taken. The new-player calendar labels
	/// the day by its count (1..10), the daily one by its date (month/day).
	/// </summary>
	public void SetData(LoginBonusEntry entry, bool opened, bool newPlayerCalendar = false)
	{
		if (numberLabel != null)
		{
			if (entry == null)
			{
				numberLabel.Text = string.Empty;
			}
			else if (newPlayerCalendar)
			{
				numberLabel.Text = entry.dateDay.ToString();
			}
			else
			{
				numberLabel.Text = entry.dateMonth + "/" + entry.dateDay;
			}
		}
		SetOpened(opened);
	}

	/// <summary>
	/// Opens the box; unless instant, the opened box pops up with a punch of its scale.
	/// </summary>
	public void OpenBox(bool instant = false)
	{
		SetOpened(true);
		if (!instant && openedBox != null)
		{
			iTween.PunchScale(openedBox, iTween.Hash("amount", new Vector3(0.3f, 0.3f, 0.3f), "time", 0.5f));
		}
	}

	private void SetOpened(bool opened)
	{
		if (closedBox != null)
		{
			closedBox.SetActive(!opened);
		}
		if (openedBox != null)
		{
			openedBox.SetActive(opened);
		}
	}
}
