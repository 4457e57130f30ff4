/// <summary>
/// The game's states: menus first, then running, paused, and transitioning between scenes.
/// </summary>
public enum GameState
{
    MenuScreen,
    Running,
    Paused,
    Transitioning
}
