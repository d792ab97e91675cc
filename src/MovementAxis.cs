/// <summary>
/// The axis along which AspectRatioAdjuster spreads its nameplates from the screen's centre.
/// </summary>
public enum MovementAxis
{
    Horizontal,
    Vertical
}
