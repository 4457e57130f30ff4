/*
 * Tracks spawned tiles: each enabled tile sits in the static Tiles list, and SetCell maps a grid
 * cell to its tile for GetSpawnedTile lookups. Disabling a tile removes it from both and switches
 * its light off.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[SelectionBase]
public class SpawnableTile : MonoBehaviour
{
	public GameObject light;
	public Cell mCell;
	public static List<SpawnableTile> Tiles = new List<SpawnableTile>();
	public static Dictionary<Cell, SpawnableTile> TileDictionary = new Dictionary<Cell, SpawnableTile>();

	public static SpawnableTile GetSpawnedTile(int x, int y)
	{
		SpawnableTile sp = null;
		TileDictionary.TryGetValue(new Cell(x, y), out sp);
		return sp;
	}

	public void SetCell(int x, int y)
	{
		mCell.cellX = x;
		mCell.cellY = y;
		
		// The first tile registered at a cell keeps it; later ones are not added.
		if (!TileDictionary.ContainsKey(mCell))
		{
			TileDictionary.Add(mCell, this);
		}
	}

	private void OnEnable()
	{
		if (!Tiles.Contains(this))
		{
			Tiles.Add(this);
		}
	}

	private void OnDisable()
	{
		if (Tiles.Contains(this))
		{
			Tiles.Remove(this);
		}
		
		if (TileDictionary.ContainsKey(mCell) && TileDictionary[mCell] == this)
		{
			TileDictionary.Remove(mCell);
		}

		SetLight(false);
	}

	public void SetLight(bool status)
	{
		if (light == null)
		{
			return;
		}

		light.SetActive(status);
	}
}
