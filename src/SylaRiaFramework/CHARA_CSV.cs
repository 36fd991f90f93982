namespace SylaRiaFramework
{
	// columns of tableProd
	public enum CHARA_CSV
	{
		BONUS = 3,
		VALUE = 4
	}
}
