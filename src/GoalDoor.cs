using UnityEngine;

/// <summary>
/// The level's exit: once every altar is complete, a player who walks onto the door takes the game
/// to the next level.
/// </summary>
public class GoalDoor : MonoBehaviour
{
    public float reach = 1f;

    void Update()
    {
        if (GameManager.instance.gameState != GameState.Running) return;
        if (AltarController.Altars.Exists(altar => !altar.IsCompleted)) return;
        foreach (PlayerController player in PlayerController.Players)
        {
            if (Get.IsInRangeIgnoreY(player.transform, transform, reach))
            {
                GameManager.instance.NextLevel(transform.position);
                return;
            }
        }
    }
}
