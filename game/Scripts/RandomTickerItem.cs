/*
 * Holds one serialized ticker message with a start date and a display length in days, and computes
 * when it starts, when it ends and which language text to show.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomTickerItem
{
    public int    txtLengthDays;
    public string startDate;
    public string txtJA;
    public string txtEN;

    public DateTime startDateTime
    {
        get
        {
            try
            {
                string[] dateSplit = startDate.Split('-');
                return new DateTime(int.Parse(dateSplit[0]), int.Parse(dateSplit[1]), int.Parse(dateSplit[2]));
            }
            catch (System.Exception)
            {
                // Any split or parse failure, including a null startDate, returns a fixed fallback
                // date instead of throwing.
                return new DateTime(1900, 1, 1);
            }
        }
    }

    public DateTime endDateTime
    {
        get
        {
            try
            {
                string[] dateSplit = startDate.Split('-');
                DateTime endDate   = new DateTime(int.Parse(dateSplit[0]), int.Parse(dateSplit[1]), int.Parse(dateSplit[2]));

                // txtLengthDays of -1 means effectively no end, so 50 years are added; a value of
                // 0 makes the end equal the start.
                if (txtLengthDays == -1)
                {
                    endDate = endDate.AddYears(50);
                }
                else
                {
                    endDate = endDate.AddDays(txtLengthDays);
                }

                return endDate;
            }
            catch (System.Exception)
            {
                return new DateTime(1900, 1, 1);
            }
        }
    }

    public string localizedTxt
    {
        get
        {
            // Only JA selects txtJA; every other language uses txtEN.
            return Language.CurrentLanguage() == LanguageCode.JA ? txtJA : txtEN;
        }
    }
}
