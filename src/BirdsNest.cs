using UnityEngine;

public class BirdsNest : MonoBehaviour
{
}
