/*
 * An empty component with no members or behaviour of its own.
 */
using UnityEngine;

public class ItemCollector : MonoBehaviour
{
}
