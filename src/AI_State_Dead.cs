/*
 * Empty death state; subclasses add behaviour on entry.
 */
using UnityEngine;

public class AI_State_Dead : AI_State
{
    
}
