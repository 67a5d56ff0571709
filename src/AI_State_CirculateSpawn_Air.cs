using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Air variant: new points must lie within heightDifference vertically, at least half the radius
/// away, and above minAltitude.
/// </summary>
public class AI_State_CirculateSpawn_Air : AI_State_CirculateSpawn
{
    [SerializeField, TitleAttribute("Max height difference when finding new point")]
    float heightDifference = 5;
    [SerializeField] float minAltitude = 10;
    protected override Vector3 GetValidTargetPoint()
    {
        Vector3 newPoint = SpawnPointPosition + Random.insideUnitSphere * circulationRadius;

        // After 200 failed tries the last candidate is used without meeting the rules.
        for (int i = 0; i < 200; i++)
        {
            //ensuring that new point is a certain height away
            float heightDif = Mathf.Abs(stateMachine.transform.position.y - newPoint.y);
            // With circulationRadius 10 a point closer than 5 is rejected, which keeps the
            // creature from picking trivial hops.
            float pointDist = Vector3.Distance(stateMachine.transform.position, newPoint);
            
            //distance between the 2 points
            Vector3 dif = newPoint - stateMachine.transform.position;

            //check if the point height is above threshold, is not too close, and that we can move there using the air navigation
            if (heightDif <= heightDifference && pointDist >= circulationRadius/2 && newPoint.y >= minAltitude &&
            Helper.HasClearVision(stateMachine.transform.position + Vector3.up*0.5f, newPoint, movement.obstructionLayer, dif.magnitude * 0.9f)) 
            {
                break;
            }

            newPoint = SpawnPointPosition + Random.insideUnitSphere * circulationRadius;
        }

        return newPoint;
    }
}
