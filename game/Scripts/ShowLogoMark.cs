/*
 * Draws a logo texture in the screen's bottom-right corner from one shared component, which Create
 * keeps alive across scene loads and Remove destroys.
 */
using UnityEngine;

public class ShowLogoMark : MonoBehaviour {
	
	private static ShowLogoMark _instance;

	public static ShowLogoMark instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ShowLogoMark)) as ShowLogoMark;
				if (_instance == null)
				{
                    _instance = new GameObject("ShowLogoMark").AddComponent<ShowLogoMark>();
                    // Init, and with it the texture load, runs only for a component created here;
                    // a component found in the scene is used as it is.
                    _instance.Init();
				}
			}
			return _instance;
		}
	}
	
	public static void Create()
	{
		DontDestroyOnLoad(instance.gameObject);
	}
	
	public static void Remove()
	{
		if(_instance != null)
		{
			DestroyImmediate(_instance.gameObject);
			_instance = null;
		}
	}

	private Texture _logoMark;

	private int _guiDepth = -1001;

	private void Init()
	{
        _logoMark = Resources.Load("GUI/rfm_logo_small_w100") as Texture;
	}

	private void OnGUI()
	{
		if(_logoMark != null)
		{
			float wV = _logoMark.width;
			float hV = _logoMark.height;
			
			float pad = 10;
			
			// Draws the texture at its native size, 10 pixels in from the right and bottom edges.
			// A depth of -1001 draws it above GUI that has higher depth values.
			Rect r = new Rect(Screen.width - wV - pad, Screen.height - hV - pad, wV, hV);
			GUI.depth = _guiDepth;

			GUI.DrawTexture(r, _logoMark, ScaleMode.ScaleToFit, true);
		}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
