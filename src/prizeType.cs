/// <summary>
/// Kinds of vending prize; Skateboard is another name for Board.
/// </summary>
public enum prizeType
{
	Board,
	Character,
	Trick,
	Location,
	Coins,
	Skateboard = Board
}
