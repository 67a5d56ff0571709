// Stand-in for UnityEngine.UI.Text: a label that keeps its text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}
