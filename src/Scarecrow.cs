/*
 * An empty MonoBehaviour with no members beyond the class itself.
 */
using UnityEngine;

public class Scarecrow : MonoBehaviour
{
}
