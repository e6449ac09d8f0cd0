using System;

// world.nodes, world.connectionPoints and world.props: Slabs<T> whose allocate() hands back the typed handle.
public class SlabStorage<T, THandle> where T : unmanaged
{
    public Slabs<T> slabs = new();

    /// <summary>
    /// Turns a raw slot index into the handle type, e.g. i =&gt; new NodeHandle { index = i }.
    /// </summary>
    readonly Func<int, THandle> toHandle;

    public SlabStorage(Func<int, THandle> toHandle)
    {
        this.toHandle = toHandle;
    }

    public THandle allocate()
    {
        return toHandle(slabs.allocate());
    }
}
