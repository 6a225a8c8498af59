/// <summary>
/// The page of the menu that is showing; the transition components show their objects from it.
/// </summary>
public static class MenuState
{
    public enum TABGMenuState
    {
        Main,
        Game,
        Options,
        Escape,
        ResultScreen,
        Shop,
        Drip,
        Battlepass,
        Leaderboard
    }

    public static TABGMenuState CurrentMenuState = TABGMenuState.Main;
}
