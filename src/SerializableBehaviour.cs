using System;
using System.Runtime.Serialization;

/// <summary>
/// Base of the save records and of the records sent over the network: each record writes its
/// values by name in GetObjectData and reads them back in its SerializationInfo constructor.
/// </summary>
[Serializable]
public class SerializableBehaviour : ISerializable
{
    public SerializableBehaviour()
    {
    }

    public SerializableBehaviour(SerializationInfo info, StreamingContext sc)
    {
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
    }

    [OnDeserializing]
    protected virtual void SetDefaults(StreamingContext sc)
    {
    }
}
