/// <summary>
/// The game's screens and phases; GameUI.ChangeState switches between them.
/// </summary>
public enum gameState
{
	MainMenu,
	Game,
	GameOver,
	Pinata,
	Map,
	Character,
	Board,
	Trick,
	Vending,
	Store,
	Settings,
	Other
}
