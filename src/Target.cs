/// <summary>
/// Has one value, Other, which WorldManager passes to the RPC call.
/// </summary>
public enum Target
{
    Other
}
