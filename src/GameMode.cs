/// <summary>
/// Alternates the current turn between players 1 and 2, starting with 1.
/// </summary>
public class GameMode
{
	private
	int GetPlayerTurn()
	{
		return _currentTurn;
	}

	public
	void EndTurn()
	{
		if (_currentTurn == 1)
		{
			_currentTurn = 2;
		}
		else
		{
			_currentTurn = 1;
		}
	}

	private
	int _currentTurn = 1;
}
