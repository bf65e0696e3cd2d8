/// <summary>
/// Mouse button numbers, matching the indexes that Unity's Input.GetMouseButton calls take.
/// </summary>
public enum MouseButton
{
    Left = 0,
    Right = 1,
    Middle = 2,
}
