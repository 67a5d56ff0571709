/*
 * An empty MonoBehaviour with nothing declared beyond the class itself.
 */
using UnityEngine;

public class SharkBait : MonoBehaviour
{
}
