// Stand-in for Ultimate Water System's WaterCamera (a marker component; renders nothing).
using UnityEngine;

namespace UltimateWater
{
    public class WaterCamera : MonoBehaviour
    {
    }
}
