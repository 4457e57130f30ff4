/*
 * Converts the painted tiles of a room's floor, block and utility tile systems to a JSON string
 * and back, and also manages one combined static mesh and a procedural generation coroutine.
 * Saving walks each BrushTypes value, maps it to a tile system through GetSystem, and records each
 * distinct brush once through RecordBrush, so each tile stores only a small index into the
 * parallel "brs" (guid) and "brsNs" (name) arrays. Loading erases those systems, resolves each
 * index back to a brush through runtimeDb (by guid, then by name), writes tiles through SetTile
 * and then forces a refresh. _guidMap and _guidIndices are scratch state shared by RecordBrush and
 * SerializeMapToJson, and are cleared at the start of every save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Rotorz.Tile;
using UnityEngine.UI;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using EasyEditor;

/// <summary>
/// Saves out all brushes in a level using JSON format
/// </summary>
public class LevelSerializer : MonoBehaviour
{
    /// <summary>
    /// Serialized reference to a brush; this is necessary because brushes can move sets and we want to be able to import without renaming
    /// </summary>
    private struct PersistedBrushReference
    {
        /// <summary>
        /// Guid comes from runtimeDb.FindGuid and name from the brush itself; index is this entry's
        /// position in _guidIndices and is the value written as "br" for each tile.
        /// </summary>
        public string guid;
        public string name;
        public int index;
    }

    /// <summary>
    /// Assigned in Awake, so the last LevelSerializer to wake becomes the shared instance.
    /// </summary>
    public static LevelSerializer instance;
    public RuntimeBrushDatabase runtimeDb;
    

    [FMODUnity.EventRef]
    public string MusicEvent;
    FMOD.Studio.EventInstance musicInstance;
    
    public List<RoomTileSystems> RoomSystems = new List<RoomTileSystems>();
    /// <summary>
    /// Fallback room used when serialize or deserialize is given null, and the source of map
    /// dimensions for GenerateProcedural.
    /// </summary>
    public RoomTileSystems TempRoomSystems;

    /// <summary>
    /// Holds the JSON written by InspectorSaveToJson so that InspectorLoadFromJson can read it
    /// back.
    /// </summary>
    public string lastLoadedLevel;


   public LayerMask WallLayer;


    /// <summary>
    /// Set by CombineObjects and cleared by UncombineMesh; only one combined object reference is
    /// held at a time.
    /// </summary>
    GameObject combinedMesh;

    [HideInInspector]
    public bool loadingMapIntoMemory = false;
    [HideInInspector]
    public bool doingLoadMaps = false;
    [HideInInspector]
    public static bool doingLoadingOfSpecificMap = false;
    [HideInInspector]
    public static bool levelReadyToShow = false;

    /// <summary>
    /// Must begin with "Assets", because SaveItemInfo strips the first six characters before
    /// appending the path to Application.dataPath.
    /// </summary>
    string mapDirectoryEditor = "Assets/Resources/Levels";
    string mapFileExtension = ".json";

    /* Screenshot properties*/
    int screenshotwidth = 512;
    int screneshotheight = 512;
    public string mapName;

    private CelularAutomata proceduralGenerator;

    List<TextAsset> TextMapFiles = new List<TextAsset>();

    /// <summary>
    /// Maps each recorded brush to its index in _guidIndices; the two collections must be updated
    /// together.
    /// </summary>
    Dictionary<Brush, int> _guidMap = new Dictionary<Brush, int>();
    List<PersistedBrushReference> _guidIndices = new List<PersistedBrushReference>();

    void Awake()
    {
        instance = this;       
        mapDirectoryEditor = "Assets/Resources/Levels";       


    }

    /// <summary>
    /// Uses the database singleton when none was assigned in the inspector.
    /// </summary>
    void Start()    
    {
        if (runtimeDb == null)
        {
            runtimeDb = RuntimeBrushDatabase.instance;
        }
    }

    /// <summary>
    /// Pass the map data from the HUDMessage Action variable to this function
    /// from the EvaluateScene function in LevelManager
    /// </summary>
    public void GameplayLevelLoaded(bool mResult, string mString)
    {
        // A failed load returns early and leaves levelReadyToShow unchanged.
        if (!mResult)
        {
            return;
        }

        levelReadyToShow = true;

        // Invoking with a tiny delay runs StartGame later, rather than inside this callback.
        Invoke("LevelReadyToShow", 0.001f);
    }

    public void LevelReadyToShow()
    {
        GameManager.instance.StartGame();
    }


/// <summary>
/// Combines the static meshes from all tilesystems into a single mesh
/// </summary>
    public void CombineObjects(RoomTileSystems roomSystem)
    {
        // Combining runs only in play mode.
        if (!Application.isPlaying)
        {
            return;
        }

        List<GameObject> meshesToBatch = new List<GameObject>();
        List<TileSystem> systemsTocombine = new List<TileSystem>();
        Debug.Log("[LevelSerializer] Adding tile systems to combine");
        if (roomSystem.floorSystem)
        {
            systemsTocombine.Add(roomSystem.floorSystem);
        }
       
        if (roomSystem.blockSystem) {
           systemsTocombine.Add(roomSystem.blockSystem);
        }
        Debug.Log("[LevelSerializer] For each tile system add range to combine");


        // Takes the child objects of each tile system and keeps only static ones: names starting
        // with "chunk", "Prefab_Dynamic" or "Dynamic", or containing "Tiles", are excluded, so
        // "Dynamic_Door" is skipped while "Wall_01" is batched.
        foreach (GameObject[] gamelist in systemsTocombine.Select((TileSystem _tileSystem) => _tileSystem.transform.GetChildrenGameObjects()))
        {
            //test for static mesh object only
            meshesToBatch.AddRange((from _t in gamelist select new { _objTest = _t, _t = _t }).Where(a => !((a._objTest).name.StartsWith("chunk")) && !((a._objTest).name.StartsWith("Prefab_Dynamic")) && !((a._objTest).name.StartsWith("Dynamic")) && !((a._objTest).name.Contains("Tiles"))).Select(a => a._t));


        }

        Debug.Log("[LevelSerializer] Run combine meshes on RuntimeMeshBatcher");
        //create mesh from all the static mesh objects in the tilesystems
        combinedMesh = RuntimeMeshBatcher.CombineMeshes(meshesToBatch.ToArray(), false, true, false, MeshBatcherGridType.Grid2D, 0f);
        // The batcher can return null, so layers are set only when a combined object was produced.
        if (combinedMesh != null)
        {
            Debug.Log("[LevelSerializer] Set combined objects layers");
            Get.SetLayerRecursively(combinedMesh, 9);
        }
    }

    /// <summary>
    /// Uncombine all of the generated meshes
    /// </summary>
    public void UncombineMesh()
    {
        if (!Application.isPlaying)
        {
            return;
        }


        if (combinedMesh == null)
        {
            return;
        }
        if (combinedMesh != null)
        {
            Debug.Log("[LevelSerializer] Run uncombine meshes on RuntimeMeshBatcher");
            // Clearing the reference after uncombining makes a second call return early.
            RuntimeMeshBatcher.UncombineMeshes(combinedMesh);
            combinedMesh = null;
        }
    }

    /// <summary>
    /// Push a brush into the savestate
    /// </summary>
    /// <param name="brush"></param>
    PersistedBrushReference RecordBrush(Brush brush)
    {
        // Check if brush has already been encountered
        if (_guidMap.ContainsKey(brush))
        {
            // A brush seen before returns its stored entry, so every tile painted with it gets the
            // same index.
            return _guidIndices[_guidMap[brush]];
        }
        else
        {

            // The index is the map's count before insertion, so indices run 0, 1, 2 in first-seen
            // order; for example, brushes A, B, A give indices 0, 1, 0 and two stored entries.
            PersistedBrushReference reference = new PersistedBrushReference()
            {
                guid = runtimeDb.FindGuid(brush),
                name = brush.name,
                index = _guidMap.Count
            };

            // Add mapping
            _guidMap[brush] = reference.index;
            _guidIndices.Add(reference);

            return reference;
        }
    }
    
    /// <summary>
    /// Must run before each save; otherwise brushes from an earlier save would keep their indices
    /// and reappear in the brush arrays.
    /// </summary>
    void ClearTempData()
    {
        _guidMap.Clear();
        _guidIndices.Clear();
    }
       


    /// <summary>
    /// Same as SerializeMapToJson with its defaults: it uses TempRoomSystems and writes no file.
    /// </summary>
    public string SerializeBlocksToJSON()
    {       

        return SerializeMapToJson();
    }

    public void RemoveWalledSpawnPoints(RoomTileSystems roomSystem)
    {
        // Passes the room's utility system to SpawnPoint to erase points it considers walled.
        SpawnPoint.EraseWalledPoints(roomSystem.utilSystem);
    }


    public TileSystem GetSystem(BrushTypes _type, RoomTileSystems roomSystem)
    {

        return GetSystem((int)_type, roomSystem);
    }

    [Inspector]
    public void InspectorSaveToJson()
    {
        lastLoadedLevel = SerializeMapToJson();
    }

    [Inspector]
    public void InspectorLoadFromJson()
    {
        DeserializeblocksFromJson(lastLoadedLevel, TempRoomSystems);
    }

    public string SerializeMapToJson(bool usepicture = false, bool _saveFile = false, RoomTileSystems roomSystems = null)
    {

        // Clearing first restarts brush indices at 0 for this document.
        ClearTempData();

        if (roomSystems == null)
            roomSystems = TempRoomSystems;

        // With no room given and no fallback, the result is an empty string.
        if (roomSystems == null)
            return string.Empty;

        List<JSONObject> jMapData = new List<JSONObject>();

        TileSystem currentTileSystem = null;

        // Enum order decides the order of tiles in "map"; types without a mapped system, or whose
        // system is missing, are skipped.
        foreach (BrushTypes _type in Enum.GetValues(typeof(BrushTypes)))
        {
            currentTileSystem = GetSystem(_type, roomSystems);


            if (currentTileSystem == null)
            {
                continue;
            }

            // Rows form the outer loop, so the tiles of each system are written row by row.
            for (int iRow = 0; iRow < currentTileSystem.RowCount; iRow++)
            {
                for (int iCol = 0; iCol < currentTileSystem.ColumnCount; iCol++)
                {
                    // Get painted tile.
                    var tile = currentTileSystem.GetTile(iRow, iCol);
                    // Empty cells are not written, so the document holds only painted tiles.
                    if (tile == null || tile.brush == null)
                    {
                        continue;
                    }

                    // Encode brush information
                    var brushRef = RecordBrush(tile.brush);

                    JSONObject jTile = new JSONObject(JSONObject.Type.OBJECT);

                    // Keys are sy (system type), ro (row), co (column), br (index into brs/brsNs)
                    // and rot; for example, a block tile at row 2, column 5, using the first brush
                    // recorded, with rotation 1, gives sy=(int)Block, ro=2, co=5, br=0, rot=1.
                    jTile.SetField("sy", (int)_type);
                    jTile.SetField("ro", iRow);
                    jTile.SetField("co", iCol);
                    jTile.SetField("br", brushRef.index);
                    jTile.SetField("rot", tile.PaintedRotation);

                    jMapData.Add(jTile);
                }
            }
        }

        // The finished document has an empty "info" object plus "brs", "brsNs" and "map".
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

        JSONObject info = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("info", info);


        // Prepare JSON brush initialization array
        JSONObject jBrushes = new JSONObject(JSONObject.Type.ARRAY);

        // "brs" and "brsNs" are both built from _guidIndices in the same order, so position i in
        // each describes the same brush.
        foreach (var brush in _guidIndices)
        {
            jBrushes.Add(brush.guid);
        }

        jsonObject.AddField("brs", jBrushes);



        JSONObject jBrushNames = new JSONObject(JSONObject.Type.ARRAY);
        foreach (var brush in _guidIndices)
        {
            // Names are trimmed here, and loading compares trimmed names.
            jBrushNames.Add(brush.name.Trim());
        }
        jsonObject.AddField("brsNs", jBrushNames);


        // Prepare tile data
        JSONObject jTileData = new JSONObject(JSONObject.Type.ARRAY);

        foreach (var tileData in jMapData)
        {
            jTileData.Add(tileData);
        }

        jsonObject.AddField("map", jTileData);


        // The file gets exactly the same string that is returned.
        if (_saveFile)
        {
            SaveItemInfo(jsonObject.ToString(), mapName);
        }

        return jsonObject.ToString();
    }



    /// <summary>
    /// Returns false when there is no room or when "brs" or "map" is missing; otherwise returns
    /// true, even if some tiles were skipped.
    /// </summary>
    public bool DeserializeblocksFromJson(string json, RoomTileSystems roomSystems)
    {
        
        if (roomSystems == null)
            roomSystems = TempRoomSystems;

        if(roomSystems == null)
        {
            Debug.LogError("Couldn't find room system");
            return false;
        }
        Debug.Log(Get.ColorString("[Level Serializer] ", Color.yellow) + "Create new JSONOBject jsonLevel");
        JSONObject jsonLevel = new JSONObject(json, -2, false, false);

        JSONObject data = jsonLevel.HasField("brs") ? jsonLevel["brs"] : null;
        bool hasNames = jsonLevel.HasField("brsNs");
        // Read without a presence check; it is used only when hasNames is true.
        JSONObject dataNames = jsonLevel["brsNs"];
        JSONObject jData = jsonLevel.HasField("map") ? jsonLevel["map"] : null;

        // "brsNs" is optional, but both "brs" and "map" are required.
        if (jData == null || data == null)
        {
            Debug.Log(Get.ColorString("[Level Serializer] ", Color.yellow) + Get.ColorString(" ERROR NO JSON BLOCKS!", Color.red));
            return false;
        }


        foreach (BrushTypes _type in Enum.GetValues(typeof(BrushTypes)))
        {

            TileSystem t = GetSystem(_type, roomSystems);

            if (t != null)
            {

                // Every mapped system is erased first, so the result matches the JSON instead of
                // merging with existing tiles.
                t.EraseAllTiles();
            }

        }

        Debug.Log(Get.ColorString("[Level Serializer] ", Color.yellow) + "Create new temporary tile data");
        // A single TileData is reused for every entry in "map".
        TileData tempTileTest = new TileData();
        tempTileTest.Empty = false;

        Debug.Log(Get.ColorString("[Level Serializer] ", Color.yellow) + "For each info on the jsonmap find brush and set tile");
        for (int i = 0; i < jData.Count; i++)
        {
            JSONObject jsonMap = jData[i];
            int brushIndex = (int)jsonMap["br"].n;
            // Resetting the brush stops the previous tile's brush from carrying over when this
            // lookup fails.
            tempTileTest.brush = null;


            // Lookup by guid is tried first.
            if (runtimeDb.Lookup(data[brushIndex].str) != null)
            {
                tempTileTest.brush = runtimeDb.Lookup(data[brushIndex].str).Brush;
            }

            if (tempTileTest.brush == null)
            {
                
                // The name lookup is a fallback when the guid is unknown, bounded by the length of
                // "brsNs".
                if (hasNames && brushIndex < dataNames.Count)
                {
                    var brushLookup = runtimeDb.LookupName(dataNames[brushIndex].str);
                    if (brushLookup != null)
                        tempTileTest.brush = brushLookup.Brush;
                    
                }

            }

            // A tile whose brush cannot be found is logged and skipped; the remaining tiles still
            // load.
            if (tempTileTest.brush == null)
            {
                Debug.LogError("Unable to locate brush with GUID: " + data[brushIndex].str);
                continue;
            }

            // Even when the guid matched, a differing stored name wins if the database knows it;
            // for example, a guid resolving to "Wall_B" with "Wall_A" stored in brsNs paints
            // Wall_A.
            if (hasNames && brushIndex < dataNames.Count)
            {
                if (!string.IsNullOrEmpty(dataNames[brushIndex].str))
                {
                    if (dataNames[brushIndex].str.Trim() != tempTileTest.brush.name.Trim())
                    {
                        if (runtimeDb.LookupName(dataNames[brushIndex].str.Trim()) != null)
                        {
                            var brushLookup = runtimeDb.LookupName(dataNames[brushIndex].str.Trim()).Brush;
                            if (brushLookup != null)
                            {
                                tempTileTest.brush = brushLookup;
                            }

                        }
                    }

                }
            }


            // Variation is reset to 0, and the saved rotation is applied as both the painted and
            // the current rotation.
            tempTileTest.variationIndex = 0;
            tempTileTest.PaintedRotation = tempTileTest.Rotation = (int)jsonMap["rot"].n;

            // The row is passed as xpos and the column as ypos.
            SetTile((int)jsonMap["sy"].n,(int)jsonMap["ro"].n, (int)jsonMap["co"].n, tempTileTest,  roomSystems);
        
            

        }


        foreach (BrushTypes _type in Enum.GetValues(typeof(BrushTypes)))
        {

            TileSystem t = GetSystem(_type, roomSystems);

            if (t != null)
            {

                // A forced refresh runs once, after all tiles have been placed.
                t.RefreshAllTiles(RefreshFlags.Force | RefreshFlags.UpdateProcedural);
            }

        }
        return true;
    }

    

    public void SetTile(int system, int xpos, int ypos, TileData _tempTile, RoomTileSystems roomSystem)
    {
        // Unknown system numbers give null, and the tile is dropped.
        TileSystem _system = GetSystem(system, roomSystem);

        if (_system == null)
        {
            return;
        }


        if (_system.ColumnCount < ypos)
        {
            return;
        }


        if (_system.RowCount < xpos)
        {
            return;
        }


        if (_system != null)
        {
            // Any exception from SetTileFrom is ignored, so that tile is left unpainted and
            // loading goes on.
            try
            {
                _system.SetTileFrom(xpos, ypos, _tempTile);
                
            }
            catch
            {
            }


        }




    }


    /// <summary>
    /// Maps a numeric BrushTypes value to the room's tile system; any other value returns null,
    /// which callers treat as "skip".
    /// </summary>
    public TileSystem GetSystem(int _type, RoomTileSystems roomSystem)
    {
        switch (_type)
        {
            case (int)BrushTypes.Floor: return roomSystem.floorSystem;
         
            case (int)BrushTypes.Block: return roomSystem.blockSystem;
            case (int)BrushTypes.Utils: return roomSystem.utilSystem;
        }

        return null;
    }
        

#region Persistance

    public void SaveItemInfo(string mapInfo, string mapName)
    {
        //Define the path
        string path = null;


        if (Application.isEditor)
        {
            bool isItExist = false;
            string d = mapDirectoryEditor;
            d = "Assets/Resources/Levels";

            // Application.dataPath in the editor ends in "Assets", so the same prefix is removed
            // from d; for example, "…/Project/Assets" plus "/Resources/Levels/Level1.json".
            path = Application.dataPath + d.Substring(6) + "/" + mapName.Trim() + ".json"; //we want to kill the "Assets" part of the string.
            Debug.Log("Application Data " + Application.dataPath + " / " + d + " / ");

        }

        
        Debug.Log("Writing level to " + path);

        // FileMode.Create overwrites any existing file of the same name.
        using (FileStream fs = new FileStream(path, FileMode.Create))
        {
            using (StreamWriter writer = new StreamWriter(fs))
            {
                writer.Write(mapInfo);
            }

        }
    }

#endregion Persistance


    [Inspector]
    public void GenerateProcedural()
    {        
        // Needs a CelularAutomata on the same object and TempRoomSystems.floorSystem; the
        // generator is sized to the floor's column and row counts before MapHandler and the
        // coroutine run.
        proceduralGenerator = GetComponent<CelularAutomata>();
        proceduralGenerator.MAP_WIDTH = TempRoomSystems.floorSystem.ColumnCount;
        proceduralGenerator.MapWidth = TempRoomSystems.floorSystem.ColumnCount;
        proceduralGenerator.MAP_HEIGHT = TempRoomSystems.floorSystem.RowCount;
        proceduralGenerator.MapHeight = TempRoomSystems.floorSystem.RowCount;
        proceduralGenerator.MapHandler(proceduralGenerator.MapWidth, proceduralGenerator.MapHeight, proceduralGenerator.Map, proceduralGenerator.PercentAreWalls);
        StartCoroutine(GenerateProcedural(null));
    }

    /// <summary>
    /// Raises the loading flag, starts generation, waits at least one frame, then polls
    /// IsGenerating once per frame before invoking the callback and clearing the flag after a short
    /// wait.
    /// </summary>
    protected virtual IEnumerator GenerateProcedural(Action<bool, string> mapLoadedCallback = null)
    {
        doingLoadingOfSpecificMap = true;

        levelReadyToShow = false;

        System.GC.Collect();

        bool error = false;

        proceduralGenerator.DoGenerate();

        // Yields once before polling so the generation begun by DoGenerate gets a frame.
        yield return null;

        while (proceduralGenerator.IsGenerating)
        {
            yield return null;
        }

        if (mapLoadedCallback != null)
        {
            mapLoadedCallback(true, "Procedural level loaded");
        }
        yield return new WaitForSeconds(0.001f);
        doingLoadingOfSpecificMap = false;
        Debug.Log("Finished loading procedural");
    }




}
