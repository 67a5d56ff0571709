/*
 * Shows the static STEAMKEY string in a text element and moves it to a random one of the given
 * positions every jumpInterval seconds. With no key, the object deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SteamKeyJumper : MonoBehaviour
{
    public static string STEAMKEY;
    public Text textComponent;
    public RectTransform rect;
    public float jumpInterval;
    public RectTransform[] jumpPositions;

    private void Start()
    {
        textComponent.text = STEAMKEY;
        if (!string.IsNullOrEmpty(textComponent.text))
        {
            StartCoroutine(Jump());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private IEnumerator Jump()
    {
        while (true)
        {
            // The integer Random.Range excludes its upper bound, so every index can come up, and
            // the same spot may be picked twice in a row.
            rect.position = jumpPositions[Random.Range(0, jumpPositions.Length)].position;
            yield return new WaitForSeconds(jumpInterval);
        }
    }
}
