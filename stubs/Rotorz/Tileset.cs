// Working replacement for Rotorz Tile System (Rotorz.Tile): a named set that tileset brushes belong to.
using UnityEngine;

namespace Rotorz.Tile
{
    public class Tileset : ScriptableObject
    {
    }
}
