/// <summary>
/// A block with a text written on it.
/// </summary>
public class TextWriterObject : MonoBehaviour_ID
{
    public string text = string.Empty;

    public override RGD Serialize_Save()
    {
        return new RGD_TextWriterObject(this);
    }
}
