namespace SylaRiaFramework
{
	// columns of tableFloor (column 5 is the game-over mode: back_floor or some_floor)
	public enum FLOOR
	{
		HP = 1,
		GOLD = 2,
		ENEMY = 3,
		EVO = 4,
		STORY = 6,
		SCENE = 7
	}
}
