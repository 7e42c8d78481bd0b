// Stand-in for the Unity engine's uGUI components (UnityEngine.UI), written for this project: Image, Text and
// Toggle as the state the casino screens set and read. Nothing is drawn; a toggle is never clicked.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
		public bool preserveAspect { get; set; }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn { get; set; }
		public bool interactable { get; set; } = true;
	}
}
