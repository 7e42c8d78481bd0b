/*
 * Swaps a UI image between an off sprite and an on sprite, resetting to off whenever the object is
 * enabled and playing the named sound each time On is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CasinoButton : MonoBehaviour
{
    public Image img;

    public Sprite @on;

    public Sprite off;

    public string audioName = "GUIListSelect";

    public CasinoButton()
    {
    }

    private void OnEnable()
    {
        this.img.sprite = this.off;
    }

    public virtual void Off()
    {
        this.img.sprite = this.off;
    }

    public virtual void On()
    {
        this.img.sprite = this.@on;
        AudioManager.OneShot(this.audioName);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
