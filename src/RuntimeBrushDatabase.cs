using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;

public class RuntimeBrushDatabase : MonoBehaviour
{

    /*
    * The brush database is used to provide support for brush persistence.
    * 
    * The implementation is simple; a runtime collection of brushes is maintained.
    * Each entry within the database is assigned a unique identifier which can be used
    * to look up the brush outside of the editor. Obviously a brush will not be accessible
    * if it is destroyed!
    * 
    * The look-ups are cached dynamically at run-time and if the set of brushes change, the
    * cache is cleared automatically.
    */

    // Static accessor.
    public static RuntimeBrushDatabase instance;

    // Brush look-up by unique identifier.
    private IDictionary<string, RuntimeBrushRecord> _brushGuidMap;
    // Lookups for brushes by name
    private IDictionary<string, RuntimeBrushRecord> _brushNameMap;
    // Brush look-up by tileset.
    private IDictionary<Tileset, Brush[]> _brushTilesetMap;
    // List of brushes cached for performance reason.
    private Brush[] _brushes;
    // List of tilesets cached for performance reasons.
    private Tileset[] _tilesets;

    [SerializeField] // Hide in inspector but ensure serialization.
    private RuntimeBrushRecord[] _brushRecords = new RuntimeBrushRecord[0];

    // A convenient empty array of brushes.
    private static readonly Brush[] s_EmptyBrushArray = new Brush[0];

    /// <summary>
    /// Each Awake overwrites instance, so with several databases the last one woken is used.
    /// </summary>
    public void Awake()
    {
        instance = this;
    }

    // Clear cached look-ups so that they are reloaded when needed.
    private void ClearLookupCache()
    {
        // All five caches are cleared together: Brushes is built from BrushGuidMap and
        // BrushTilesetMap from Tilesets, so clearing only some would leave the others stale.
        _brushGuidMap = null;
        _brushNameMap = null;
        _brushTilesetMap = null;
        _brushes = null;
        _tilesets = null;
    }


    // Lazily instantiates look-up by unique identifier.
    private IDictionary<string, RuntimeBrushRecord> BrushGuidMap
    {
        get
        {
            if (_brushGuidMap == null)
            {
                _brushGuidMap = new Dictionary<string, RuntimeBrushRecord>();

                // If two records share a GUID, the later one wins.
                foreach (RuntimeBrushRecord item in _brushRecords)
                {
                    // Ignore brushes that have been destroyed.
                    if (item.Brush != null) _brushGuidMap[item.Guid] = item;
                }
            }

            return _brushGuidMap;
        }
    }

    // Lazily instantiates name lookup
    private IDictionary<string, RuntimeBrushRecord> BrushNameMap
    {
        get
        {
            if (_brushNameMap == null)
            {
                _brushNameMap = new Dictionary<string, RuntimeBrushRecord>();

                foreach (RuntimeBrushRecord item in _brushRecords)
                {
                    // Keys are trimmed, and LookupName trims its argument as well, so "Wall "
                    // finds "Wall". For duplicate trimmed names the later record wins.
                    if (item.Brush != null) _brushNameMap[item.Brush.name.Trim()] = item;
                }
            }

            return _brushNameMap;
        }
    }

    // Lazily instantiates brush look-up by tileset.
    private IDictionary<Tileset, Brush[]> BrushTilesetMap
    {
        get
        {
            if (_brushTilesetMap == null)
            {
                // One list is reused for every tileset. ToArray copies it, so each stored array
                // stays independent after Clear.
                List<Brush> brushes = new List<Brush>();

                _brushTilesetMap = new Dictionary<Tileset, Brush[]>();
                foreach (Tileset tileset in Tilesets)
                {
                    brushes.Clear();

                    foreach (RuntimeBrushRecord item in _brushRecords)
                    {
                        // Ignore brushes that have been destroyed.
                        if (item.Tileset == tileset && item.Brush != null) brushes.Add(item.Brush);
                    }

                    _brushTilesetMap[tileset] = brushes.ToArray();
                }
            }

            return _brushTilesetMap;
        }
    }


    // Get array of brushes that are contained within the database.
    public Brush[] Brushes
    {
        get
        {
            if (_brushes == null)
            {
                // Holds one brush per distinct live GUID, in dictionary enumeration order rather
                // than record order.
                _brushes = new Brush[BrushGuidMap.Count];

                int i = 0;
                foreach (RuntimeBrushRecord item in BrushGuidMap.Values)
                {
                    _brushes[i++] = item.Brush;
                }
            }

            return _brushes;
        }
    }

    // Get array of tilesets that are contained within the database.
    public Tileset[] Tilesets
    {
        get
        {
            if (_tilesets == null)
            {
                List<Tileset> tilesets = new List<Tileset>();

                // Distinct tilesets in first-seen order. Contains is linear, so this is quadratic
                // in the record count, but it runs only once per cache.
                foreach (RuntimeBrushRecord item in _brushRecords)
                {
                    if (item.Tileset != null) if (!tilesets.Contains(item.Tileset)) tilesets.Add(item.Tileset);
                }

                _tilesets = tilesets.ToArray();
            }

            return _tilesets;
        }
    }


    /// <summary>
    /// Gets brush record by unique identifier.
    /// </summary>
    /// <param name="guid">The unique identifier of the brush record.</param>
    /// <returns>
    /// The matching brush record; or <c>null</c>.
    /// </returns>
    public RuntimeBrushRecord Lookup(string guid)
    {
        // guid must not be null, since Dictionary.ContainsKey throws on a null key.
        return BrushGuidMap.ContainsKey(guid) ? BrushGuidMap[guid] : null;
    }

    /// <summary>
    /// Gets brush record by name.
    /// </summary>
    /// <param name="name">The name of the brush record.</param>
    /// <returns>
    /// The matching brush record; or <c>null</c>.
    /// </returns>
    public RuntimeBrushRecord LookupName(string name)
    {
        // name must not be null because it is trimmed before the lookup.
        return BrushNameMap.ContainsKey(name.Trim()) ? BrushNameMap[name.Trim()] : null;
    }


    /// <summary>
    /// Gets an array of brushes for the specified tileset.
    /// </summary>
    /// <param name="tileset">The tileset of interest.</param>
    /// <returns>
    /// An array containing all matching brushes; othewise an empty array.
    /// </returns>
    public Brush[] LookupBrushes(Tileset tileset)
    {
        return BrushTilesetMap.ContainsKey(tileset) ? BrushTilesetMap[tileset] : s_EmptyBrushArray;
    }


    /// <summary>
    /// Finds the GUID association with the specified brush.
    /// </summary>
    /// <remarks>
    /// Note: The lookup is performed slowly by enumerating through all records in the database.
    /// </remarks>
    /// <param name="brush">The brush to find the GUID for; or <c>null</c>.</param>
    /// <returns>
    /// The GUID for the brush; otherwise <c>null</c> if brush cannot be found in database.
    /// </returns>
    public string FindGuid(Brush brush)
    {
        // Scans the raw records, so the first record holding the brush wins. BrushGuidMap keeps
        // the last one instead.
        if (_brushRecords != null)
        {
            foreach (RuntimeBrushRecord item in _brushRecords)
            {
                // A destroyed brush matches nothing, not even a null brush.
                if (item.Brush != null && item.Brush == brush) return item.Guid;
            }
        }

        return null;
    }

}


/// <summary>
/// A brush record is used to keep a reference to a brush instance during 
/// serialization, and includes a unique identifier and tileset association.
/// </summary>
[System.Serializable]
public sealed class RuntimeBrushRecord
{
    // The unique identifier of the record.
    [SerializeField]
    private string _guid;
    // The brush instance that is associated with the database record.
    [SerializeField]
    private Brush _brush;
    // Tileset assocation is used for quick lookups.
    [SerializeField]
    private Tileset _tileset;


    /// <summary>
    /// Initializes a new instance of the <see cref="RuntimeBrushRecord"/> class.
    /// </summary>
    /// <param name="guid">The unique identifier.</param>
    /// <param name="brush">The brush instance to add to database.</param>
    public RuntimeBrushRecord(string guid, Brush brush)
    {
        _guid = guid;
        _brush = brush;

        // Cache tileset association for quick lookups...
        TilesetBrush tilesetBrush = brush as TilesetBrush;
        // Only a TilesetBrush gets a tileset. Other brushes never appear in Tilesets or
        // LookupBrushes.
        if (tilesetBrush != null) _tileset = tilesetBrush.Tileset;
    }


    /// <summary>
    /// Gets the unique identifier.
    /// </summary>
    public string Guid
    {
        get { return _guid; }
    }

    /// <summary>
    /// Gets the associated brush instance.
    /// </summary>
    public Brush Brush
    {
        get { return _brush; }
    }

    /// <summary>
    /// Gets the tileset association.
    /// </summary>
    public Tileset Tileset
    {
        get { return _tileset; }
    }

}
