/// <summary>
/// News tab of a news item, cast from the JSON categoryIx: 1..3 are the three tabs, anything else
/// is not shown; all is the tab that lists every category.
/// </summary>
public enum NewsItemCategory
{
	unknown = 0,
	tab1 = 1,
	tab2 = 2,
	tab3 = 3,
	all = 4
}
