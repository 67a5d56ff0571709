using System.Collections.Generic;

/// <summary>
/// The spawners of floating items.
/// </summary>
public class ObjectSpawnerManager : MonoBehaviour_Network
{
    public List<ObjectSpawner> spawners = new List<ObjectSpawner>();

    private void Awake()
    {
        ComponentManager<ObjectSpawnerManager>.Value = this;
    }
}
