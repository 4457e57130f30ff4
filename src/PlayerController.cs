/*
 * Keeps static registries of enabled players. OnEnable adds this controller to Players and maps
 * its transform in PlayerDictionary, and OnDisable removes both, so lookups find only enabled
 * players. After enabling, myPlayer points to itself; if it referred to another controller, that
 * one is recycled first.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerController : ActorController
{
    public static List<PlayerController> Players = new List<PlayerController>();

    public static Dictionary<Transform, PlayerController> PlayerDictionary = new Dictionary<Transform, PlayerController>();

    public PlayerController myPlayer;

    public override void OnEnable()
    {
        base.OnEnable();
        if (!Players.Contains(this))
        {
            Players.Add(this);
        }

        // An existing key is never overwritten, so a transform keeps the controller first mapped
        // to it.
        if (!PlayerDictionary.ContainsKey(transform))
        {
            PlayerDictionary[transform] = this;
        }

        if (myPlayer != this)
        {
            if (myPlayer != null)
            {
                myPlayer.Recycle();
            }
            myPlayer = this;
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (Players.Contains(this))
        {
            Players.Remove(this);
        }

        if (PlayerDictionary.ContainsKey(transform))
        {
            PlayerDictionary.Remove(transform);
        }
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
