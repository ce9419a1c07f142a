/// <summary>
/// What a rewarded ad pays for; GameState.ShowAd takes these as ints, so the values must stay as they are
/// (4 is the character training skip, 5 the board training skip).
/// </summary>
public enum adType
{
	Coins = 0,
	SaveMe = 1,
	DoubleUp = 2,
	PerformanceBoost = 3,
	CharacterTraining = 4,
	BoardTraining = 5
}
