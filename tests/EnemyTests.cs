/*
 * Checks enemy behaviour first in a started game, then piece by piece in a bare scene built by
 * hand. The play test moves the player into view of the farthest enemy to wake it, then behind a
 * wall to make it chase and shoot. The bare scene is a 40 by 40 floor and one wall, with actors
 * whose controller is added last and vision on a child object. It is used to check the view cone,
 * enemy acquisition and navigation around walls. The last test ticks a behaviour tree over a
 * script whose tasks record marks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Panda;
using UnityEngine;
using Xunit;

// Spawners spawn enemies whose behaviour tree wakes when seen, then acquires, chases and shoots the
// player; then the rules it rests on: vision, acquisition, navigation, the tree runner.
public class EnemyTests
{
    [Fact]
    public void EnemiesSpawnWakeWhenSeenChaseThePlayerAroundWallsAndShoot()
    {
        StringWriter output = new StringWriter();
        Commands game = PlayTests.StartedGame(output);
        game.Execute("show");
        // The spawners make at least maxRandomSpawn enemies, and show prints their count.
        Assert.True(GameManager.instance.CurrentEnemies.Count >= GameManager.instance.celularAutomata.maxRandomSpawn);
        Assert.Contains("enemies " + GameManager.instance.CurrentEnemies.Count + ",", output.ToString());
        PlayerController player = PlayerController.Players[0];
        // The farthest enemy is chosen, and its behaviour tree is still disabled until it sees the
        // player.
        ActorHealth enemy = GameManager.instance.CurrentEnemies.OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position)).Last();
        Assert.False(enemy.GetComponent<PandaBehaviour>().enabled);

        // A floor tile more than 3 units further along z, within 2 units in x and in clear view,
        // is a place where this enemy sees the player.
        Vector3 seen = FloorNear(enemy.transform.position, p => p.z - enemy.transform.position.z > 3 && Mathf.Abs(p.x - enemy.transform.position.x) < 2 && Clear(enemy.transform.position, p));
        player.transform.position = seen;
        game.Execute("wait 2");
        Assert.True(enemy.GetComponent<PandaBehaviour>().enabled);
        Assert.Same(player, enemy.GetComponent<ActorAIHelper>().myEnemy);

        // A floor tile more than 3 units away with a wall in the way, so the enemy has to move
        // before it can see the player.
        Vector3 hidden = FloorNear(enemy.transform.position, p => Vector3.Distance(p, enemy.transform.position) > 3 && !Clear(enemy.transform.position, p));
        player.transform.position = hidden;
        game.Execute("wait 0.2");
        int health = player.actorHealth.CurrentHealth;
        game.Execute("wait 10");
        // Within ten seconds the enemy has hurt the player and reached a spot with a clear line to
        // the hidden tile.
        Assert.True(player.actorHealth.CurrentHealth < health);
        Assert.True(Clear(enemy.transform.position, hidden));
    }

    static bool Clear(Vector3 a, Vector3 b)
    {
        // Both points are lifted half a unit, and only the wall layer blocks the line.
        return Get.ClearViewTo(a.Above(0.5f), b.Above(0.5f), 1 << Scene.WallLayer);
    }

    // The floor tile centre nearest to from that passes the check.
    static Vector3 FloorNear(Vector3 from, System.Func<Vector3, bool> check)
    {
        // Snaps to the nearest multiple of 2 on x and z: (3.1, 0, -4.9) becomes (4, 0, -4).
        Vector3 cell = new Vector3(Mathf.Round(from.x / 2) * 2, 0, Mathf.Round(from.z / 2) * 2);
        RaycastHit hit;
        // Scans 13 by 13 cells, six each way. It keeps those where a ray cast down from 20 units
        // up hits the floor layer and the check passes, and returns the nearest. First throws if
        // none qualify.
        return Enumerable.Range(-6, 13).SelectMany(x => Enumerable.Range(-6, 13).Select(z => cell + new Vector3(x * 2, 0, z * 2)))
            .Where(p => Physics.Raycast(p + Vector3.up * 20, Vector3.down, out hit) && hit.collider.gameObject.layer == Scene.FloorLayer && check(p))
            .OrderBy(p => Vector3.Distance(p, from)).First();
    }

    // An actor of the team at the position, facing +z; its controller comes last, so it finds its parts.
    static GameObject Actor(int team, Vector3 position)
    {
        GameObject actor = new GameObject("Actor" + team + position);
        actor.transform.position = position;
        BoxCollider body = actor.AddComponent<BoxCollider>();
        // The collider centre is raised 0.8 so the body stands on the floor.
        body.center = new Vector3(0, 0.8f, 0);
        actor.AddComponent<ActorMovement>().wallMask = 1 << Scene.WallLayer;
        actor.AddComponent<ActorHealth>();
        actor.AddComponent<ActorController>().Team = team;
        return actor;
    }

    static void Box(int layer, Vector3 center, Vector3 size)
    {
        GameObject box = new GameObject("Box");
        box.layer = layer;
        box.transform.position = center;
        box.AddComponent<BoxCollider>().size = size;
    }

    static AIVisionHelper Eyes(GameObject actor)
    {
        AIVisionHelper vision = new GameObject("Vision").AddComponent<AIVisionHelper>();
        // The vision object is a child of the actor and uses only walls as blockers.
        vision.transform.SetParent(actor.transform, false);
        vision.blockerMask = 1 << Scene.WallLayer;
        return vision;
    }

    static void BareScene()
    {
        EngineHost.Reset();
        // The floor's top surface sits at y = 0. The wall spans x 1 to 4 and z 3.5 to 4.5.
        Box(Scene.FloorLayer, new Vector3(0, -0.1f, 0), new Vector3(40, 0.2f, 40));
        Box(Scene.WallLayer, new Vector3(2.5f, 1.5f, 4), new Vector3(3, 3, 1));
    }

    [Fact]
    public void VisionSeesWithinRangeAndConeUnlessWalledButAlwaysClose()
    {
        BareScene();
        AIVisionHelper vision = Eyes(Actor(1, Vector3.zero));
        ActorHealth ahead = Actor(0, new Vector3(-1, 0, 8)).GetComponent<ActorHealth>();
        ActorHealth far = Actor(0, new Vector3(0, 0, 11)).GetComponent<ActorHealth>();
        ActorHealth aside = Actor(0, new Vector3(6, 0, 5)).GetComponent<ActorHealth>();
        ActorHealth walled = Actor(0, new Vector3(2, 0, 7)).GetComponent<ActorHealth>();
        ActorHealth behindClose = Actor(0, new Vector3(0, 0, -0.9f)).GetComponent<ActorHealth>();
        EngineHost.Run(0.3f);
        // Only ahead, 7 degrees off the view line at about 8.06 units, and behindClose are seen.
        // far is beyond range at 11, aside is 50 degrees off the line, walled's line crosses the
        // wall at x ≈ 1.14, and behindClose is behind the actor but very near.
        Assert.Equal(new[] { ahead, behindClose }, vision.visibles);
    }

    [Fact]
    public void AcquireEnemyPrefersARecentShooterThenTheFirstVisibleFoe()
    {
        BareScene();
        GameObject self = Actor(1, Vector3.zero);
        // A teammate stands between the two, and it must never be chosen.
        Actor(1, new Vector3(0, 0, 3));
        ActorController foe = Actor(0, new Vector3(0, 0, 6)).GetComponent<ActorController>();
        ActorController shooter = Actor(0, new Vector3(2, 0, 8)).GetComponent<ActorController>();
        Eyes(self);
        PandaBehaviour tree = self.AddComponent<PandaBehaviour>();
        tree.Compile("tree \"Root\"\n    Acquire_Enemy");
        ActorAIHelper ai = self.AddComponent<ActorAIHelper>();
        // The wait of 1.5 s gives vision time to find the actors before the tick.
        EngineHost.Run(1.5f);
        tree.Tick();
        Assert.Same(foe, ai.myEnemy);

        // After damage, the shooter becomes the foe. Another second later the choice returns to
        // the first visible foe, so the preference for the shooter runs out.
        self.GetComponent<ActorHealth>().TakeDamage(5, shooter.transform);
        EngineHost.Run(0.6f);
        tree.Tick();
        Assert.Same(shooter, ai.myEnemy);
        EngineHost.Run(1f);
        tree.Tick();
        Assert.Same(foe, ai.myEnemy);
    }

    [Fact]
    public void NavigationReachesADestinationBehindAWall()
    {
        BareScene();
        // The actor starts straight in front of the wall from a destination at z 8, so a direct
        // path would cross the wall.
        GameObject actor = Actor(1, new Vector3(2.5f, 0, 0));
        RertNavigation navigation = actor.AddComponent<RertNavigation>();
        navigation.floorLayer = 1 << Scene.FloorLayer;
        navigation.wallsLayer = 1 << Scene.WallLayer;
        navigation.destination = new Vector3(2.5f, 0, 8);
        actor.AddComponent<PandaBehaviour>().Compile("tree \"Root\"\n    sequence\n        DoCreateNewNavigationTree\n        Wait(1)");
        EngineHost.Run(6f);
        // After 6 s the actor is within one unit of the destination.
        Assert.InRange(Vector3.Distance(actor.transform.position, navigation.destination), 0f, 1f);
    }

    [Fact]
    public void NavigationThatGivesUpWalksBackFromTheVertexNearestItsDestination()
    {
        BareScene();
        foreach (Vector3 side in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
            Box(Scene.WallLayer, new Vector3(10, 1.5f, 10) + side * 1.5f, new Vector3(side.x == 0 ? 4 : 0.5f, 3, side.z == 0 ? 4 : 0.5f));
        RertNavigation navigation = Actor(1, new Vector3(-10, 0, -10)).AddComponent<RertNavigation>();
        navigation.floorLayer = 1 << Scene.FloorLayer;
        navigation.wallsLayer = 1 << Scene.WallLayer;
        navigation.destination = new Vector3(10, 0, 10);
        navigation.callNewTree();
        // With no way in, the first desired edge starts at the vertex nearest the destination.
        Assert.Equal(navigation.closestVertexPosition(navigation.destination), (int)navigation.desiredEdges[0].x);
    }

    public class Script : MonoBehaviour
    {
        /// <summary>
        /// The marks are recorded in the order the tasks run.
        /// </summary>
        public List<int> marks = new List<int>();
        int held;

        [Task]
        bool Mark(int n)
        {
            marks.Add(n);
            return true;
        }

        [Task]
        bool Below(int n) => marks.Count < n;

        [Task]
        void Hold()
        {
            // The first call leaves the task running and the next call succeeds, so each Hold
            // takes two ticks.
            if (++held % 2 == 0) Task.current.Succeed();
        }
    }

    [Fact]
    public void TreeRunnerGivesEachNodeItsResult()
    {
        EngineHost.Reset();
        GameObject host = new GameObject("Host");
        Script script = host.AddComponent<Script>();
        // Fallback stops at its first success, so Mark(1) runs and Mark(2) never does.
        host.AddComponent<PandaBehaviour>().Compile(string.Join("\n",
            "tree \"Root\"",
            "    sequence",
            "        fallback",
            "            Fail",
            "            Mark(1)",
            "            Mark(2)",
            "        not Fail",
            "        repeat 2",
            "            Mark(3)",
            "        Hold",
            "        not",
            "            sequence",
            "                Mark(4)",
            "                Fail",
            "                Mark(5)",
            "        while Below(7)",
            "            repeat",
            "                tree \"Marks\"",
            "tree \"Marks\"",
            "    sequence",
            "        Mark(6)",
            "        Hold"));
        PandaBehaviour tree = host.GetComponent<PandaBehaviour>();
        // The nine ticks go as follows. Tick 1 marks 1 and the first 3, and tick 2 the second 3,
        // then Hold starts. Tick 3 finishes Hold and marks 4, where the sequence stops at Fail and
        // not turns that into success, then the first 6. Each later 6 takes two ticks, one to
        // finish Hold and one to start the next round. At tick 8, Below(7) sees seven marks and
        // fails the root. Tick 9 restarts with 1 and 3.
        for (int i = 0; i < 9; i++) tree.Tick();
        Assert.Equal(new[] { 1, 3, 3, 4, 6, 6, 6, 1, 3 }, script.marks);
    }
}
