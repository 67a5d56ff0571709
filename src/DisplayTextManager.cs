using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The interaction hint shown in the middle of the screen.
/// </summary>
public class DisplayTextManager : MonoBehaviour
{
    [SerializeField] private Text displayText;

    private void Awake()
    {
        ComponentManager<DisplayTextManager>.Value = this;
    }

    public void ShowText(string text, KeyCode key, int index, bool showKey)
    {
        displayText.text = showKey ? key + ": " + text : text;
        displayText.gameObject.SetActive(true);
    }

    public void HideDisplayTexts()
    {
        displayText.text = string.Empty;
        displayText.gameObject.SetActive(false);
    }
}
