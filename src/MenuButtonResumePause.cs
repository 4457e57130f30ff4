/*
 * A pause-menu button that, after the base click handling, unpauses the game if it is paused. It
 * then either quits through GameManager or unpauses again 0.1 s later via switchMenu.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuButtonResumePause : MenuButton {

	public bool quitToMenu = false;

    public override void buttonClicked()
    {
        base.buttonClicked();
        if(GameManager.instance.gameState == GameState.Paused)
        {
            GameManager.instance.Unpause();
        }
        if(quitToMenu)
        {
            GameManager.instance.QuitGame();
        }
        else
            Invoke("switchMenu", 0.1f);
    }

    void switchMenu()
    {
        GameManager.instance.Unpause();
    }
}
