using UnityEngine;

/// <summary>
/// The general settings of the options menu.
/// </summary>
public class GeneralSettingsBox : MonoBehaviour
{
    public static bool AutoSave = true;
}
