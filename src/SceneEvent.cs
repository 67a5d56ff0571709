/// <summary>
/// The scene events passed to OnSceneEvent: joining, exiting, scene change start and going to the
/// lobby.
/// </summary>
public enum SceneEvent
{
    JoinGame,
    ExitGame,
    SceneChange_Start,
    ToLobby
}
