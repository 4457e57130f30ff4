/*
 * Builds a room's tiles from a cellular automaton map and offers inspector buttons to clear, save
 * and load the room through the LevelSerializer. StartInstantiator runs Instantiator as a MEC
 * coroutine. BlankInstantiator first makes the two containers and recycles the tiles from the
 * previous build; then each non-empty cell gets a pooled tile, often with a floor tile under it,
 * recorded in spawnedTiles, with the work split over frames. Enabled instances list themselves in
 * the static RoomSystems. CombineObjects batches the static tiles into one mesh, and
 * UncombineMesh, called on each rebuild, undoes it.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using Rotorz.Tile;
using System.Linq;
using EasyEditor;
using UnityEngine;

public class RoomTileSystems : MonoBehaviour
{
	[Inspector(group = "Tile Systems", order = 1)]
	public TileSystem blockSystem;
	[Inspector(group = "Tile Systems", order = 1)]
	public TileSystem floorSystem;
	[Inspector(group = "Tile Systems", order = 1)]
	public TileSystem utilSystem;
	
	[Inspector(group = "Save and Load", order = 4)]
	public TextAsset JsonToLoad;
	
	/// <summary>
	/// Holds the currently enabled instances; OnEnable and OnDisable keep it free of duplicates.
	/// </summary>
	public static List<RoomTileSystems> RoomSystems = new List<RoomTileSystems>();

	private Transform instantiatorContainer;
	
	public GameObject DebugPlayerObject;

	private GameObject dynamicContainer;
	private GameObject combinedMesh;

	/// <summary>
	/// Every tile this room spawned, floor tiles included, so they can be recycled on rebuild or
	/// disable.
	/// </summary>
	private List<SpawnableTile> spawnedTiles = new List<SpawnableTile>();

	public RoomStyle style = new RoomStyle();

	[Space(20)]
	[Inspector(group = "Save and Load", order = 4)]
	public string RoomName = string.Empty;
		
	[Space(20)]
	[ReadOnly]
	[Inspector(group = "Gameplay", order = 3)]
	[Message("The Enemies list is filled as enemies spawn.")]
	public List<ActorController> Enemies = new List<ActorController>();

	/// <summary>
	/// Tiles spawned before Instantiator yields a frame; also the divisor for the progress step
	/// count.
	/// </summary>
	public int MaxSpawnsPerFrame = 200;

	public void OnEnable()
	{
		if (!RoomSystems.Contains(this))
		{
			RoomSystems.Add(this);
		}
	}

	public void OnDisable()
	{
		if (RoomSystems.Contains(this))
		{
			RoomSystems.Remove(this);
		}

		if (!ResourcesManager.isShuttingDown)
		{
			EmptySpawnedTiles();
		}
	}

	[Inspector(group = "Clear", order = 2)]
	public void Clear()
	{
		LevelSerializer s = GetLevelSerializer();
		if (s == null) return;

		// Erases each tile system the serializer returns for any BrushTypes value; a null system
		// is skipped.
		foreach (BrushTypes brushType in System.Enum.GetValues( typeof( BrushTypes ) ))
		{
			TileSystem tileSystem = s.GetSystem(brushType, this);
			if (tileSystem != null)
			{
				tileSystem.EraseAllTiles();
			}
		}
	}

	[Inspector(group = "Save and Load", order = 6)]
	[Message(text = "You need a Json file to Load from.", messageType = MessageType.Warning, method = "NeedsJson")]
	public void Load()
	{
		// The Unity object bool conversion treats a destroyed asset as missing, like null.
		if (!(bool) JsonToLoad)
		{
			Debug.LogError("No Json To Load");
			return;
		}
		LevelSerializer s = GetLevelSerializer();
		if (s == null) return;

		s.DeserializeblocksFromJson(JsonToLoad.text, this);
	}

	/// <summary>
	/// Named in the Message attribute above Load, which shows its warning while this returns true.
	/// </summary>
	private bool NeedsJson()
	{
		return !JsonToLoad;
	}

	[Inspector(group = "Save and Load", order = 7)]
	[Message(text = "To Save you should write a name for the file", messageType = MessageType.Warning, method = "NameIsEmpty" )]
	public void Save()
	{
		if (RoomName.Length < 1)
		{
			Debug.LogError("You need a file name");
			return;
		}
		LevelSerializer s = GetLevelSerializer();
		if (s == null) return;
		s.mapName = RoomName;
		s.SerializeMapToJson(false, true, this);
	}

	private bool NameIsEmpty()
	{
		return RoomName.Length < 1;
	}

	/// <summary>
	/// Prefers the static instance, then searches the scene; it logs and returns null if neither
	/// exists, and each caller then returns early.
	/// </summary>
	private LevelSerializer GetLevelSerializer()
	{
		LevelSerializer x = LevelSerializer.instance;
		if (x == null)
		{
			x = FindObjectOfType<LevelSerializer>();
		}

		if (x == null)
		{
			Debug.LogError("Couldn't find Level Serializer");
		}

		return x;
	}

	public void StartInstantiator(CelularAutomata celularAutomata, System.Action<bool, string> mapLoadedCallback = null)
	{
		Timing.RunCoroutine(Instantiator(celularAutomata, mapLoadedCallback));
	}
	
	public IEnumerator<float> Instantiator(CelularAutomata celularAutomata, System.Action<bool, string> mapLoadedCallback = null)
	{
		BlankInstantiator();

		Vector3 SpawnPos = Vector3.zero;
		// Example: a 100 by 80 map is 8000 cells, which at 200 per frame gives 40 progress steps.
		// Empty cells are skipped without counting, so fewer steps can actually be reported.
		int amountToSpawn = celularAutomata.Map.GetLength(0) * celularAutomata.Map.GetLength(1);
		int amountToSpawnDivided = amountToSpawn / MaxSpawnsPerFrame;
		ResourcesManager.@get.maxStepsCelularAutomata = amountToSpawnDivided;
		int StepFrameIn = MaxSpawnsPerFrame;

		for (int x = 0; x < celularAutomata.MapWidth; ++x)
		{
			for (int y = 0; y < celularAutomata.MapHeight; y++)
			{
				TileTypes tileType = celularAutomata.GetTypeOfTile(x, y);
				
				if (tileType == TileTypes.Empty) continue;
				
				//Reset the Prefab every round
				SpawnableTile prefab = Get.GetRandom(style.FloorTile);
				// A second random floor is drawn up front for the floor placed under non-floor
				// tiles; a plain floor cell uses prefab itself.
				SpawnableTile alsoFloor = Get.GetRandom(style.FloorTile);

				TileTypes checkForDirection = celularAutomata.CheckForDirections(x, y);
				TileDirections tileDirection = celularAutomata.GetDirection(checkForDirection);
				SpawnPos = new Vector3(x * celularAutomata.tileSize, 0, y * celularAutomata.tileSize);
				
				// A cell type that matches none of the branches below keeps the random floor tile
				// and gets no extra floor.
				bool shouldHaveFloor = false;

				Quaternion spawnRotation = Quaternion.identity;

				if (tileType == TileTypes.ColumnWall)
				{
					prefab = Get.GetRandom(style.ColumnWallTile);
					shouldHaveFloor = true;
				}
				else if (tileType == TileTypes.StandingLight)
				{
					prefab = Get.GetRandom(style.StandingLight);
					shouldHaveFloor = true;
				}
				else if (tileType == TileTypes.Spawnpoint)
				{
					prefab = style.Spawnpoint;
					shouldHaveFloor = true;
				}
				else if (tileType == TileTypes.EnemySpawner)
				{
					prefab = style.EnemySpawner;
					shouldHaveFloor = true;
				}
				else if (tileType == TileTypes.Altar)
				{
					prefab = style.AltarTile;
					shouldHaveFloor = true;
				}
				else if (tileType == TileTypes.Decoration)
				{
					// With an empty Decoration array, a column wall is used instead.
					prefab = style.Decoration.Length <= 0 ? Get.GetRandom(style.ColumnWallTile) : Get.GetRandom(style.Decoration);
					shouldHaveFloor = true;
				}
				else if (tileType == TileTypes.FilledWall)
				{
					prefab = Get.GetRandom(style.FilledSpaceTile);
				}
				else if (tileType == TileTypes.CurveNE ||
						 tileType == TileTypes.CurveSW ||
						 tileType == TileTypes.CurveNW ||
						 tileType == TileTypes.CurveSE)
				{
					shouldHaveFloor = true;
					prefab = Get.GetRandom(style.CurvedInsideTile);

					// Inner curves here and outer walls below map the same direction to different
					// angles; for NE, the inner curve uses 0 degrees and the outer wall 180.
					switch (tileDirection)
					{
						case TileDirections.SE:
							spawnRotation = Quaternion.Euler(0, 90, 0);
							break;
						case TileDirections.NE:
							spawnRotation = Quaternion.Euler(0, 0, 0);
							break;
						case TileDirections.NW:
							spawnRotation = Quaternion.Euler(0, 270, 0);
							break;
						case TileDirections.SW:
							spawnRotation = Quaternion.Euler(0, 180, 0);
							break;
					}
				}
				else if(tileType == TileTypes.WallNE ||
						 tileType == TileTypes.WallNW ||
						 tileType == TileTypes.WallSW ||
						 tileType == TileTypes.WallSE)
				{
					shouldHaveFloor = true;
					prefab = Get.GetRandom(style.CurvedOutsideTile);

					switch (tileDirection)
					{
						case TileDirections.SE:
							spawnRotation = Quaternion.Euler(0, 90, 0);
							break;
						case TileDirections.NE:
							spawnRotation = Quaternion.Euler(0, 180, 0);
							break;
						case TileDirections.NW:
							spawnRotation = Quaternion.Euler(0, 270, 0);
							break;
						case TileDirections.SW:
							spawnRotation = Quaternion.Euler(0, 0, 0);
							break;
					}
				}
				else if (tileType == TileTypes.WallE ||
						 tileType == TileTypes.WallW ||
						 tileType == TileTypes.WallS ||
						 tileType == TileTypes.WallN ||
				         tileType == TileTypes.GoalDoor ||
				         tileType == TileTypes.SpawnDoor
						 )
				{
					shouldHaveFloor = true;
					prefab = Get.GetRandom(style.StraightWallTile);

					switch (tileDirection)
					{
						case TileDirections.N:
							spawnRotation = Quaternion.identity;
							break;
						case TileDirections.S:
							spawnRotation = Quaternion.Euler(0, 180, 0);
							break;
						case TileDirections.E:
							spawnRotation = Quaternion.Euler(0, 90, 0);
							break;
						case TileDirections.W:
							spawnRotation = Quaternion.Euler(0, 270, 0);
							break;
					}

					// Doors reuse the straight-wall rotation and then swap in their own prefab.
					if (tileType == TileTypes.GoalDoor)
					{
						prefab = style.DoorTile;
						shouldHaveFloor = true;
					}

					if (tileType == TileTypes.SpawnDoor)
					{
						prefab = style.SpawnDoorTile;
						shouldHaveFloor = true;
					}
				}

				// Checked last, so it overrides every choice above, doors included: any cell where
				// GetAdjacentSpots is at least 1 becomes filled space without a floor.
				if (celularAutomata.GetAdjacentSpots(x, y) >= 1)
				{
					prefab = Get.GetRandom(style.FilledSpaceTile);
					shouldHaveFloor = false;
				}

				SpawnableTile spawn = prefab.Spawn(SpawnPos, spawnRotation);
				// Prefabs named with the Dyn prefix go to the dynamic container, which keeps them
				// out of CombineObjects.
				spawn.transform.SetParent(prefab.name.StartsWith("Dyn") ? dynamicContainer.transform : instantiatorContainer);
				spawnedTiles.Add(spawn);
				// Only the main tile registers its cell through SetCell; the floor copy below sets
				// mCell directly, so cell lookups return the main tile.
				spawn.SetCell(x, y);

				if (shouldHaveFloor)
				{
					SpawnableTile floorr = alsoFloor.Spawn(SpawnPos, Quaternion.identity);
					floorr.transform.SetParent(instantiatorContainer);
					spawnedTiles.Add(floorr);
					floorr.mCell.cellX = x;
					floorr.mCell.cellY = y;
				}

				// Lights the tile when any of its four orthogonal neighbours is a special corner
				// spot.
				if (AdjascentToType(celularAutomata, x, y, TileTypes.SpecialSpotCornerCommon) || 
					AdjascentToType(celularAutomata, x, y, TileTypes.SpecialSpotCornerUncommon))
				{
					spawn.SetLight(true);
				}

				StepFrameIn--;

				// Example: with 200 per frame, the 200th spawned tile resets the counter, advances
				// the progress step and yields one frame.
				if (StepFrameIn <= 0)
				{
					StepFrameIn = MaxSpawnsPerFrame;
					ResourcesManager.@get.currentStep++;
					FaderManager.@get.SetLoading();
					yield return 0;
				}

			}
		}

		// One more frame passes before the camera is moved.
		yield return 0;

		// Fallback only; when no camera manager exists, the speed is never restored.
		float originalCamManagerRotationSpeed = 0.05f;
		
		//Check if it exists
		if (CameraManager.instance != null && CameraManager.instance.cameraManager != null)
		{	
			originalCamManagerRotationSpeed = CameraManager.instance.rotateSpeed;
			// Rotation speed is raised to 20 until 0.2 seconds after the callback, then set back
			// to the saved value.
			CameraManager.instance.rotateSpeed = 20;
			Transform cam = CameraManager.instance.cameraManager.transform;
			// Places the camera at a random spawn point, raised by height and pulled back along -Z
			// by distance.
			cam.position = SpawnPoint.@get.GetRandom().transform.position + 
				           new Vector3(0, CameraManager.instance.height, -CameraManager.instance.distance);
		}

		if(mapLoadedCallback != null)
		{
			mapLoadedCallback(true, "Procedural level loaded");
		}
		
		yield return Timing.WaitForSeconds(0.2f);
		
		//Check if it exists
		if (CameraManager.instance != null && CameraManager.instance.cameraManager != null)
		{
			CameraManager.instance.rotateSpeed = originalCamManagerRotationSpeed;
		}
	}

	private static bool AdjascentToType(CelularAutomata celularAutomata, int x, int y, TileTypes type)
	{
		return celularAutomata.GetTypeOfTile(x + 1, y) == type ||
		       celularAutomata.GetTypeOfTile(x - 1, y) == type ||
		       celularAutomata.GetTypeOfTile(x, y + 1) == type ||
		       celularAutomata.GetTypeOfTile(x, y - 1) == type;
	}

	public void BlankInstantiator()
	{
		if (instantiatorContainer == null)
		{
			CreateContainer();
		}
		
		if(dynamicContainer == null)
		{
			CreateDynamicContainer();
		}

		UncombineMesh();

		EmptySpawnedTiles();
	}

	private void EmptySpawnedTiles()
	{
		if(ResourcesManager.isShuttingDown) return;
		
		// Walks backwards so RemoveAt does not shift entries not yet visited; destroyed (null)
		// tiles are removed without being recycled.
		for (int i = spawnedTiles.Count - 1; i >= 0; i--)
		{
			if (spawnedTiles[i] != null)
			{
				spawnedTiles[i].Recycle();
			}

			//Remove from list
			spawnedTiles.RemoveAt(i);
		}
	}

	private void CreateContainer()
	{
		GameObject container = new GameObject("InstantiatorContainer");
		container.transform.position = Vector3.zero;
		container.transform.SetParent(transform);
		instantiatorContainer = container.transform;
	}

	private void CreateDynamicContainer()
	{
		GameObject container = new GameObject("DynamicMeshesContainer");
		container.transform.position = Vector3.zero;
		container.transform.SetParent(transform);
		dynamicContainer = container;
	}

	public void CombineObjects()
	{
		//Get all the objects instantiated
		List<GameObject> objectsToCombine = new List<GameObject>();
		Debug.Log("[LevelSerializer] For each tile system add range to combine");
		foreach (GameObject gos in Get.GetChildrenGameObjects(instantiatorContainer))
		{
			// Tiles named with Dyn or tagged Dynamic are left out of the batch.
			if (!gos.name.StartsWith("Dyn") && !gos.CompareTag("Dynamic"))
			{
				objectsToCombine.Add(gos);
			}
		}
		
		combinedMesh = RuntimeMeshBatcher.CombineMeshes(objectsToCombine.ToArray(), false, true, false,
		                                                      MeshBatcherGridType.Grid2D, 0);
		// combinedMesh stays null when batching returns nothing, and UncombineMesh then does
		// nothing.
		if (combinedMesh != null)
		{
			combinedMesh.SetLayerRecursively(9);
		}
	}

	public void UncombineMesh()
	{
		if (combinedMesh == null) return;
		RuntimeMeshBatcher.UncombineMeshes(combinedMesh);
	}

}
