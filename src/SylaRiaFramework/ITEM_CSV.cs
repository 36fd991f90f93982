namespace SylaRiaFramework
{
	// columns of tableItem
	public enum ITEM_CSV
	{
		YEN = 4
	}
}
