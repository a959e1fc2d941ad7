/*
 * Names each menu screen that can be open, with None meaning that no menu is shown.
 */
namespace TorveFen
{
    public enum ECurrentMenu
    {
        None,
        Main,
        NewGameConfirmation,
        ExitConfirmation,
        GameOver,
        HighScores,
        Options,
        Background,
        HelpRules,
        Credits,
        DemoAdForMovementLimit,
        DemoAdForHighScores
    }
}
