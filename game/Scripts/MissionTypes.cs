/// <summary>
/// Title image of a mission's full-screen interstitial. The value indexes EntityMission's title
/// list ("generic", "missionTitle01" .. "missionTitle14"), so the order must match that list.
/// </summary>
public enum MissionTypes
{
	generic,
	missionTitle01,
	missionTitle02,
	missionTitle03,
	missionTitle04,
	missionTitle05,
	missionTitle06,
	missionTitle07,
	missionTitle08,
	missionTitle09,
	missionTitle10,
	missionTitle11,
	missionTitle12,
	missionTitle13,
	missionTitle14
}
