using System;
using UnityEngine;

/// <summary>
/// Something that has health and can be damaged; found on every peer by its ObjectIndex.
/// </summary>
public class Network_Entity : MonoBehaviour
{
    public uint ObjectIndex;
    public EntityType entityType;
    public Stat stat_health = new Stat();

    public Action<float, Vector3, Vector3, EntityType> OnDamageTakenEvent;

    public bool IsDead => stat_health.Value <= 0f;

    public void Damage(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        stat_health.Value -= damage;
        if (OnDamageTakenEvent != null)
        {
            OnDamageTakenEvent(damage, hitPoint, hitNormal, damageType);
        }
    }
}
