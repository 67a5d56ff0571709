/// <summary>
/// Four named results: Valid, NoMatch, WrongFormat and NoKeysAvailable.
/// </summary>
public enum SteamKeyResult
{
    Valid,
    NoMatch,
    WrongFormat,
    NoKeysAvailable
}
