using Panda;
using UnityEngine;

public static partial class Scene
{
    /// <summary>
    /// The enemy prefab, which the level's spawner tiles spawn: an actor of team 1 driven by its
    /// behaviour tree (woken once the camera sees it), with eyes, navigation over the floor around
    /// the walls, and a gun.
    /// </summary>
    static partial void Enemies(RoomStyle style)
    {
        GameObject enemy = Actor("Enemy", 1f);
        enemy.AddComponent<ActorController>().Team = 1;
        enemy.GetComponent<ActorHealth>().MaxHealth = 30;
        RertNavigation navigation = enemy.AddComponent<RertNavigation>();
        navigation.floorLayer = 1 << FloorLayer;
        navigation.wallsLayer = 1 << WallLayer;
        Child("AIVisionHelper", enemy).AddComponent<AIVisionHelper>().blockerMask = 1 << WallLayer;
        enemy.AddComponent<PandaBehaviour>().scripts = new[] { Resources.Load<TextAsset>("AI/Enemy") };
        enemy.AddComponent<ActorAIHelper>();
        style.EnemySpawner.GetComponent<EnemySpawner>().enemies.Add(enemy.transform);
    }
}
