/*
 * Picks circling points for a water AI that lie below minYPoint and in clear view. It tries up to
 * 100 random points around the spawn point and keeps the last one if none qualify.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AI_State_CirculateSpawn_Water : AI_State_CirculateSpawn
{
    [SerializeField, MaxValue(-1)]
    [TitleAttribute("Max Y value for new point")]
    float minYPoint = -1; //0 = normal water level
    protected override Vector3 GetValidTargetPoint()
    {
        Vector3 newPoint = SpawnPointPosition + Random.insideUnitSphere * circulationRadius;

        for (int i = 0; i < 100; i++)
        {
            //distance between the 2 points
            Vector3 dif = newPoint - stateMachine.transform.position;

            if (newPoint.y < minYPoint && Helper.HasClearVision(stateMachine.transform.position, newPoint, movement.obstructionLayer, dif.magnitude*0.9f))
            {
               break;
            }

            newPoint = SpawnPointPosition + Random.insideUnitSphere * circulationRadius;
        }

        return newPoint;
    }
}
