using UnityEngine;

public class BedComponent : MonoBehaviour
{
    public bool Sleeping;
}
