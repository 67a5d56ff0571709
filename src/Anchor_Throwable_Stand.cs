using UnityEngine;

public class Anchor_Throwable_Stand : MonoBehaviour
{
}
