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
        GameObject enemy = Child("Enemy", prefabs);
        BoxCollider body = enemy.AddComponent<BoxCollider>();
        body.size = new Vector3(0.7f, 1.6f, 0.7f);
        body.center = new Vector3(0, 0.8f, 0);
        enemy.AddComponent<SkinnedMeshRenderer>();
        enemy.AddComponent<ActorController>().Team = 1;
        enemy.AddComponent<ActorMovement>().wallMask = 1 << WallLayer;
        enemy.AddComponent<ActorHealth>().MaxHealth = 30;
        enemy.AddComponent<AnimatorHelper>();
        ActorGun gun = enemy.AddComponent<ActorGun>();
        gun.baseCooldown = 1f;
        gun.projectilePrefab = Projectile("EnemyProjectile");
        RertNavigation navigation = enemy.AddComponent<RertNavigation>();
        navigation.floorLayer = 1 << FloorLayer;
        navigation.wallsLayer = 1 << WallLayer;
        Child("AIVisionHelper", enemy).AddComponent<AIVisionHelper>().blockerMask = 1 << WallLayer;
        enemy.AddComponent<PandaBehaviour>().scripts = new[] { Resources.Load<TextAsset>("AI/Enemy") };
        enemy.AddComponent<ActorAIHelper>();
        FmodHelper sounds = enemy.AddComponent<FmodHelper>();
        sounds.SpawnEvent = "event:/Enemy/Spawn";
        sounds.HurtEvent = "event:/Enemy/Hurt";
        sounds.DeathEvent = "event:/Enemy/Death";
        sounds.ReleaseAttackEvent = "event:/Enemy/Shoot";
        sounds.ProjectileHitActorEvent = "event:/Projectile/HitActor";
        sounds.ProjectileHitWallEvent = "event:/Projectile/HitWall";
        style.EnemySpawner.GetComponent<EnemySpawner>().enemies.Add(enemy.transform);
    }
}
