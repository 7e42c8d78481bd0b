// Stand-in for the Unity engine's uGUI components (UnityEngine.UI), written for this project: Image, Text and
// Toggle as the state the casino screens set and read. Nothing is drawn; a toggle is never clicked.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Image : MonoBehaviour
	{
		public Sprite sprite { get; set; }
	}

	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; }
	}
}
