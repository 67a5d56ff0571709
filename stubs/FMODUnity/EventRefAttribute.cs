// Stand-in for FMOD for Unity's EventRef attribute (empty; no editor here).
using System;

namespace FMODUnity
{
    public class EventRefAttribute : Attribute
    {
    }
}
