/// <summary>
/// Title image of a non-mission interstitial. The value indexes EntityNonMission's title list, so
/// the order must match that list.
/// </summary>
public enum NonMissionTypes
{
	missionAmParkStage2,
	missionAmParkStage3,
	missionShibuyaStage3
}
