/*
 * Shows a runner's name, a cross icon when captured and either the male or the female head icon.
 * If the object also has a UIListItemContainer, the container is then rescanned and re-measured so
 * the list item fits the children that were just switched on or off.
 */
using UnityEngine;

public class RunnerStatusThumbnailView : MonoBehaviour
{
	public SpriteText nameLabel;
	public PackedSprite xIcon;
	public PackedSprite maleHeadIcon;
	public PackedSprite femaleHeadIcon;	
	
	public void UpdateView(bool captured, string name, bool isMale)
	{
		nameLabel.Text = name;
		if (!captured)
			xIcon.gameObject.SetActive(false);
		else
			xIcon.gameObject.SetActive(true);

		if (isMale)
		{
			maleHeadIcon.gameObject.SetActive(true);
			femaleHeadIcon.gameObject.SetActive(false);
		}
		else
		{
			maleHeadIcon.gameObject.SetActive(false);
			femaleHeadIcon.gameObject.SetActive(true);
		}


		// Re-measure the list item for the correct size
		UIListItemContainer itemContainer = gameObject.GetComponent<UIListItemContainer>();
		if (itemContainer != null)
		{
			// The container is rescanned before FindOuterEdges so that the measured bounds include
			// the icons as they are now active.
			itemContainer.ScanChildren();
			itemContainer.Hide(false);
			itemContainer.Clipped = false;
			itemContainer.FindOuterEdges();
		}		
	}
}
