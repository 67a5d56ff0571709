// Stand-in for the Azure[Sky] asset's AzureSkyController (keeps the time of day; renders nothing).
using UnityEngine;

public class AzureSkyController : MonoBehaviour
{
    public float Azure_Timeline;
    public float Azure_DayCycle = 30f;

    public void AzureSetTime(float hour, float dayCycle)
    {
        Azure_Timeline = hour;
        Azure_DayCycle = dayCycle;
    }

    private void Update()
    {
        if (Azure_DayCycle > 0f)
        {
            Azure_Timeline = Mathf.Repeat(Azure_Timeline + Time.deltaTime * 24f / (Azure_DayCycle * 60f), 24f);
        }
    }
}
