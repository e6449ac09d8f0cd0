/// <summary>
/// Fluids carried through pipes; None marks a point without fixed fluid.
/// </summary>
public enum FluidPrototypeId
{
    None = 0,
    Spark,
    Biomass,
    Nanites
}
