/// <summary>
/// Result of a stage, ranked worst to best by int value (results are merged with Max).
/// incomplete is 0, so an unset result counts as below bronze; "StageResultLevel" + value is a
/// localisation key. challengeclear is the result of a cleared challenge stage.
/// </summary>
public enum StageResultLevel
{
	incomplete = 0,
	bronze,
	silver,
	gold,
	platnium,
	challengeclear
}
