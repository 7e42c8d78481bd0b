/*
 * Holds one serialized promotion entry and picks its text and image for the current language,
 * treating JA as Japanese and every other language as English.
 */
using System;
using UnityEngine;

[Serializable]
public class PromoCodeEntry
{
    public string promoid;
    public string promoimage;
    public string promoimageen;
    public string promoimageja;
    public string promotexten;
    public string promotextja;
    public string promodate1;
    public string promodate2;
    public string promoreason;
    public string promocode;

    public string GetLocalizedText()
    {
        return Language.CurrentLanguage() == LanguageCode.JA ? promotextja : promotexten;
    }

    public string GetLocalizedImage()
    {
        // A non-empty language-neutral promoimage overrides both per-language images.
        if (string.IsNullOrEmpty(promoimage))
        {
            return Language.CurrentLanguage() == LanguageCode.JA ? promoimageja : promoimageen;
        }
        else
        {
            return promoimage;
        }
    }
}
