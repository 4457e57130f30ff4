/// <summary>
/// The tile system a brush paints into. LevelSerializer.GetSystem maps each value to one of the
/// room's systems, and saved levels store the value as "sy", so the order must not change.
/// </summary>
public enum BrushTypes
{
    Floor,
    Block,
    Utils
}
