/// <summary>
/// Placeable machine kinds; each has an entry in PropPrototypes except None.
/// </summary>
public enum PropPrototypeId
{
    None = 0,
    SourceMulti,
    BioVat,
    NanitePress,
    PipeMaker,
    ResearchNodeUnlockPipes,
    ResearchNodeUnlockPlatforms,
    ResearchNodeUnlockMachineMoving,
    ResearchNodeUnlockDisintegratorTool
}
