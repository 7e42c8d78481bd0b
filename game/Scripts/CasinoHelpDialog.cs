/*
 * Pages through help sprites: Next shows the following image, and going past the last one hides
 * the dialog and rewinds to the first for its next enable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CasinoHelpDialog : MonoBehaviour
{
    public Image view;

    public List<Sprite> imageList;

    protected int _current;

    public CasinoHelpDialog()
    {
    }

    private void Update()
    {
    }

    public virtual void Next()
    {
        this._current++;
        this.SetView();
    }

    private void OnEnable()
    {
        this.SetView();
    }

    protected void SetView()
    {
        // With an empty list this holds at once, so the dialog closes as soon as it is enabled.
        if (this.imageList.Count <= this._current)
        {
            base.gameObject.SetActive(false);
            this._current = 0;
            return;
        }
        if (this.imageList.Count > 0)
        {
            this.view.sprite = this.imageList[this._current];
        }
    }
}
