/// <summary>
/// Implemented by anything that takes SceneEvent notifications through its single OnSceneEvent
/// method.
/// </summary>
public interface SceneEventInterface
{
    void OnSceneEvent(SceneEvent sceneEvent);
}
