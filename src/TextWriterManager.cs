/*
 * Gathers every written block's text into a message for a joining player. On receipt, it writes
 * each text back onto the block with the saved object index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts written on blocks (signs), sent to a player who joins.
/// </summary>
public class TextWriterManager : MonoBehaviour
{
    public void RestoreTexts(Message_TextWriter_Create msg)
    {
        foreach (RGD_TextWriterObject rgdText in msg.texts)
        {
            Block block = BlockCreator.GetBlockByObjectIndex(rgdText.blockObjectIndex);
            // Texts whose block is not found are skipped, and so are blocks without a
            // TextWriterObject.
            if (block != null)
            {
                rgdText.RestoreTextWriterObject(block.GetComponent<TextWriterObject>());
            }
        }
    }
}

[Serializable]
public class Message_TextWriter_Create : Message_NetworkBehaviour
{
    public RGD_TextWriterObject[] texts;

    public Message_TextWriter_Create(Messages type, MonoBehaviour_Network behaviour, TextWriterManager textWriterManager) : base(type, behaviour)
    {
        List<RGD_TextWriterObject> rgdTexts = new List<RGD_TextWriterObject>();
        // FindObjectsOfType returns only active objects, so texts on inactive blocks are not sent.
        foreach (TextWriterObject textWriter in UnityEngine.Object.FindObjectsOfType<TextWriterObject>())
        {
            rgdTexts.Add(new RGD_TextWriterObject(textWriter));
        }
        texts = rgdTexts.ToArray();
    }
}
