using UnityEngine;

/// <summary>
/// Moves the menu between its pages by setting MenuState. mainState is the scene's resting page:
/// Main in the main menu, Game in a match.
/// </summary>
public class MenuTransitions : MonoBehaviour
{
    public MenuState.TABGMenuState mainState = MenuState.TABGMenuState.Main;

    private void Awake()
    {
        MenuState.CurrentMenuState = mainState;
    }

    public void GoToMain()
    {
        MenuState.CurrentMenuState = mainState;
    }

    public void GoToEscape()
    {
        MenuState.CurrentMenuState = MenuState.TABGMenuState.Escape;
    }

    public void GoToResultScreen()
    {
        MenuState.CurrentMenuState = MenuState.TABGMenuState.ResultScreen;
    }
}
