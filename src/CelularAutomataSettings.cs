using System;

/// <summary>
/// One difficulty step for the cave generator. GameManager holds a list, easiest first, and
/// SetCelularAutomataSettings copies an entry into its CelularAutomata.
/// </summary>
[Serializable]
public class CelularAutomataSettings
{
    public int MaxWidth = 40;
    public int MaxHeight = 40;
    /// <summary>
    /// Percent (0 to 100) of cells that start as wall before smoothing.
    /// </summary>
    public int WallPct = 45;
    public int MaxAltars = 2;
    public int maxRandomSpawn = 4;
}
