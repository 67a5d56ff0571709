/*
 * The base network message, carrying only its type; subclasses add payloads.
 */
using System;

[Serializable]
public class Message
{
    public Messages type;

    public Message(Messages type)
    {
        this.type = type;
    }
}
