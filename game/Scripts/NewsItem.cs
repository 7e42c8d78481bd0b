/*
 * Holds one news item mapped from the downloaded JSON, with its date kept as hyphen-separated
 * year, month and day text. The date properties parse that text on each access and fall back
 * instead of throwing, and the localized properties choose the JA or EN field from the current
 * language.
 */
using UnityEngine;

//Date,Category,Title (JP),Body (JP)
[System.Serializable]
public class NewsItem {
	public string date;
	
	public int categoryIx;
	
	public string titleJA;
	public string titleEN;
	
	public string bodyJA;
	public string bodyEN;

	public string urlJA;
	public string urlEN;

	public string buttonJA;
	public string buttonEN;

	/// <summary>
	/// A missing or non-numeric part gives 0, so a date with only two parts has dateDay 0.
	/// </summary>
	public int dateYear { get { try { return int.Parse((date.Split(new char[]{'-'}))[0]); } catch { return 0;} }}
	public int dateMonth { get { try { return int.Parse((date.Split(new char[]{'-'}))[1]); } catch { return 0;} }}
	public int dateDay { get { try { return int.Parse((date.Split(new char[]{'-'}))[2]); } catch { return 0;} }}

	/// <summary>
	/// By default an item stays new for two days after its date; otherwise it is compared with a
	/// DateTime binary stored per category, and a missing or unparsable value counts as new.
	/// </summary>
	public bool IsNew(bool twoDayMethod = true) {

		if (twoDayMethod) {
			if (System.DateTime.Now < dateTime.AddDays(2)) {
				return true;
			}
			return false;
		}

		long mostRecentNewsDateLong = 0L;
		string prefsString = PlayerPrefs.GetString("LastNewsSeenInTab" + (int)this.category, string.Empty);
		long.TryParse(prefsString, out mostRecentNewsDateLong);
		if (mostRecentNewsDateLong == 0L) {
			return true;
		}
		return this.dateTime > System.DateTime.FromBinary(mostRecentNewsDateLong);
	}


	/// <summary>
	/// An unparsable date becomes today, so such an item counts as new under the two-day rule.
	/// </summary>
	public System.DateTime dateTime { get { 
		try {
			string[] splitDate = date.Split(new char[]{'-'});
			return new System.DateTime(int.Parse(splitDate[0]), int.Parse(splitDate[1]), int.Parse(splitDate[2]));
		} catch {
			return System.DateTime.Today;
		}
		} 
	} 
	
	public NewsItemCategory category { get { return (NewsItemCategory)categoryIx; } }
	

	/// <summary>
	/// Null text gives an empty string here, but localizedUrl below can return null.
	/// </summary>
	public string localizedTitle { get { return Language.CurrentLanguage() == LanguageCode.JA ? (titleJA == null ? string.Empty : titleJA) : (titleEN == null ? string.Empty : titleEN) ; } }
	public string localizedBody { get { return Language.CurrentLanguage() == LanguageCode.JA ? (bodyJA == null ? string.Empty : bodyJA) : (bodyEN == null ? string.Empty : bodyEN); } }
	
	public string localizedUrl { get { return Language.CurrentLanguage() == LanguageCode.JA ? urlJA : urlEN; } }
	public string localizedButton { get { return Language.CurrentLanguage() == LanguageCode.JA ? (buttonJA == null ? string.Empty : buttonJA) : (buttonEN == null ? string.Empty : buttonEN) ; } }
}
