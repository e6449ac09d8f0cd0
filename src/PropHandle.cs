// Names a slot of world.props; slot 0 is never allocated, so the default value names nothing.
public struct PropHandle
{
    /// <summary>
    /// Index into world.props; World.get does not check it is allocated, tryGet does.
    /// </summary>
    public int index;
}
