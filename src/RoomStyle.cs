/*
 * Serializable set of tile choices for one room style: single tiles for spawn, enemy spawner,
 * doors and altar, and arrays of alternatives for walls, corners, floors, lights and decoration.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RoomStyle
{  
    public SpawnableTile Spawnpoint;
    public SpawnableTile EnemySpawner;
  
    public SpawnableTile SpawnDoorTile;
    public SpawnableTile DoorTile;
    public SpawnableTile AltarTile;

    /// <summary>
    /// Each array starts empty rather than null.
    /// </summary>
    public SpawnableTile[] FilledSpaceTile = new SpawnableTile[0];

    public SpawnableTile[] CurvedOutsideTile = new SpawnableTile[0];
    public SpawnableTile[] CurvedInsideTile = new SpawnableTile[0];

    public SpawnableTile[] StraightWallTile = new SpawnableTile[0];
    public SpawnableTile[] ColumnWallTile = new SpawnableTile[0];

    public SpawnableTile[] FloorTile = new SpawnableTile[0];
  

    public SpawnableTile[] StandingLight = new SpawnableTile[0];

    public SpawnableTile[] Decoration = new SpawnableTile[0];

}
