// Stand-in for UnityEngine's LayerMask (bit mask of layers; plain .NET replacement).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask layerMask)
        {
            return layerMask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask layerMask;
            layerMask.mask = intVal;
            return layerMask;
        }
    }
}
