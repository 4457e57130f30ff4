using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns enemies next to itself through GameManager.SpawnEnemy. A spawner tile of the level spawns
/// once when the level starts (a player is in it and the game runs); with spawnOnLevelStart off
/// (an altar's spawner) it spawns only when DoSpawn is called.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    // Each spawn picks one of these prefabs at random.
    public List<Transform> enemies = new List<Transform>();
    public int amountPerSpawn = 1;
    // Enemies appear this far from the spawner, at a random angle.
    public float spawnRadius = 0.5f;
    public bool spawnOnLevelStart = true;

    bool waitingForLevelStart;

    void OnEnable()
    {
        // A pooled tile placed in a new level waits for that level to start.
        waitingForLevelStart = spawnOnLevelStart;
    }

    void OnDisable()
    {
        waitingForLevelStart = false;
    }

    void Update()
    {
        // Players are checked first, so no GameManager is made where there is no game (the editor).
        if (!waitingForLevelStart || PlayerController.Players.Count == 0) return;
        if (GameManager.instance == null || GameManager.instance.gameState != GameState.Running) return;

        waitingForLevelStart = false;
        DoSpawn();
    }

    public void DoSpawn()
    {
        if (enemies.Count == 0 || GameManager.instance == null) return;

        for (int i = 0; i < amountPerSpawn; i++)
        {
            Transform prefab = enemies[Random.Range(0, enemies.Count)];
            if (prefab == null) continue;

            float angle = Random.Range(0f, Mathf.PI * 2f);
            Vector3 position = transform.position + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * spawnRadius;
            GameManager.instance.SpawnEnemy(prefab, position);
        }
    }
}
