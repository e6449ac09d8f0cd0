// Names a slot of world.connectionPoints; slot 0 is never allocated, so the default value names nothing.
public struct ConnectionPointHandle
{
    /// <summary>
    /// Null is index 0, so tryGet returns null for it.
    /// </summary>
    public static readonly ConnectionPointHandle Null = default;

    public int index;
}
