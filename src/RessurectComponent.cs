/*
 * A component holding one public flag, BeingCarried, with no logic of its own.
 */
using UnityEngine;

public class RessurectComponent : MonoBehaviour
{
    public bool BeingCarried;
}
