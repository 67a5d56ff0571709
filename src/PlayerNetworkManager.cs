/*
 * Holds only currentChair, a reference to a scene object.
 */
using UnityEngine;

public class PlayerNetworkManager : MonoBehaviour
{
    public GameObject currentChair;
}
