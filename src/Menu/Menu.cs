/*
 * Enumerations for menu page identifiers, button kinds, label colours and the action a
 * confirmation page concerns.
 */
namespace TCar.Menu
{
	public enum PageID
	{
		iZero,
		iGame,
		iStart,
		iChoose,
		iSetup,
        iInGame,
        iConfirm
	}

	public enum MButtonKind
	{
		None,
		Std,
		Dub1,
		Dub2,
		Screen
	}

	public enum MLabColor
	{
		Normal,
		Warning,
		Alright
	}

	public enum MConfirm
	{
		None,
		Start,
		Save,
		Load,
		Leave,
		Erase
	}
}
