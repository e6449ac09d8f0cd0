/// <summary>
/// Unlock flags set while a research prop is slotted and supplied.
/// </summary>
public struct ResearchData
{
    public bool platforms;
    public bool pipes;
    public bool machineMoving;
    public bool disintegrationTool;
}
