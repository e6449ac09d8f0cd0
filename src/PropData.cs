using System.Runtime.InteropServices;

// What a prop keeps depends on its kind, so the three layouts share the same bytes.
[StructLayout(LayoutKind.Explicit)]
public struct PropData
{
    /// <summary>
    /// Only the field matching the prop's kind is meaningful; writing one overwrites the others.
    /// </summary>
    [FieldOffset(0)] public ItemMakerData itemMaker;
    [FieldOffset(0)] public CollectableData collectable;
    [FieldOffset(0)] public JunkData junk;
}
