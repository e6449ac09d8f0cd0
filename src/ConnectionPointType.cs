/// <summary>
/// Point kinds; addNode keeps pipe, machine and bucket points apart.
/// </summary>
public enum ConnectionPointType
{
    Input,
    Output,
    IntermediateConnection,
    BucketInput,
    BucketOutput
}
