/*
 * Registers itself as the scene's CanvasHelper and shows the save icon for a given time.
 */
using UnityEngine;

public class CanvasHelper : MonoBehaviour
{
    public static PanelType ActiveMenu = PanelType.HUD;

    [SerializeField] private GameObject saveGameIcon;

    private void Awake()
    {
        ComponentManager<CanvasHelper>.Value = this;
    }

    public void SaveGameIcon(float showTime)
    {
        if (saveGameIcon == null) return;
        saveGameIcon.SetActive(true);
        // Cancelling a pending hide first means each new save restarts the countdown.
        CancelInvoke("HideSaveGameIcon");
        Invoke("HideSaveGameIcon", showTime);
    }

    private void HideSaveGameIcon()
    {
        saveGameIcon.SetActive(false);
    }
}
