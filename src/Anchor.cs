/*
 * Anchor physics body that plays a splash sound and particle effect when it crosses the water
 * surface going down. Any trigger contact is forwarded to a receiver as OnAnchorHit. The splash
 * effect is parented to the game manager's locked pivot.
 */
using UnityEngine;
using FMODUnity;
using Sirenix.OdinInspector;

public class Anchor : MonoBehaviour
{
    [SerializeField]
    private Transform reciever;
    [SerializeField]
    private WaterFloatDravelin2 waterFloat;

    [SerializeField, FMODUnity.EventRef, Title("FMOD")]
    private string eventRef_waterSplash;

    private float previousY;


    private void Update()
    {
        float nextYPos = waterFloat.PrevYPos;
        float yPos = transform.position.y;
        // A crossing is found between frames: the anchor was above the float's surface height last
        // frame and is below it now. Upward crossings make no splash.
        if (yPos < nextYPos && previousY > nextYPos)
        {
            RuntimeManager.PlayOneShot(eventRef_waterSplash, transform.position);
            ParticleManager.PlaySystem("WaterSplash_Hook", transform.position, true).transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
        }
        previousY = yPos;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (reciever != null)
		{
            // With DontRequireReceiver, a receiver that has no OnAnchorHit method is silently
            // ignored.
            reciever.SendMessage("OnAnchorHit", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Until a receiver is set, trigger hits do nothing.
    /// </summary>
    public void SetReciever(Transform reciever)
    {
        this.reciever = reciever;
    }
}
