/// <summary>
/// Names fourteen screen kinds after NONE, which is zero; each following member counts one higher.
/// </summary>
public enum ScreenType
{
	NONE = 0,
	MAIN_SCREEN,
	SHOP_SCREEN,
	SETTING_SCREEN,
	IN_GAME,
    END_SCREEN,
	STATISTICS,
    LEADERBOARDS,
    HELP,
    SINGLEPLAYER_SELECT,
    MULTI_MENU_SCREEN,
    SPLIT_SELECT,
    LOCAL_END_SCREEN,
    MULTI_END_SCREEN,
    ONLINE_SELECT,
}
