/*
 * Drives an animated info panel: SetInfo fills the title and message text and rewinds the
 * Animator, then View or Hide fires the CatIn or CatOut trigger to animate it in or out.
 */
using UnityEngine;
using UnityEngine.UI;

public class CasinoCatinInfo : MonoBehaviour
{
    private Animator anime;

    public Text title;

    public Text message;

    public CasinoCatinInfo()
    {
    }

    private void Awake()
    {
        this.anime = base.gameObject.GetComponent<Animator>();
    }

    public void Hide()
    {
        base.gameObject.SetActive(true);
        // Both triggers are cleared before one is set, so a trigger left pending by an earlier
        // call cannot play after this one.
        this.anime.ResetTrigger("CatIn");
        this.anime.ResetTrigger("CatOut");
        this.anime.SetTrigger("CatOut");
    }

    public void SetInfo(string titleTxt, string msgTxt)
    {
        base.gameObject.SetActive(true);
        this.title.text = titleTxt;
        this.message.text = msgTxt;
        // Rebind returns the Animator to its default state so new text starts from the beginning
        // of the animation.
        this.anime.Rebind();
        this.anime.ResetTrigger("CatIn");
        this.anime.ResetTrigger("CatOut");
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void View()
    {
        base.gameObject.SetActive(true);
        this.anime.ResetTrigger("CatIn");
        this.anime.ResetTrigger("CatOut");
        this.anime.SetTrigger("CatIn");
    }
}
