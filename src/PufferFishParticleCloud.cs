/*
 * A lingering damage cloud. On the host it deals tickDamage to every player within cloudRadius
 * once per tickRate seconds. On every machine it removes itself after cloudLifeTime seconds, first
 * stopping its particles and waiting for the last of them to fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class PufferFishParticleCloud : MonoBehaviour
{
    [BoxGroup("Cloud settings")]
    [SerializeField] private ParticleSystem cloudParticles;
    [ReadOnly]
    [BoxGroup("Tick settings")]
    [SerializeField] private float tickTimer;
    private Network_Host network_Host;
    [BoxGroup("Cloud settings")]
    [SerializeField] private float cloudRadius = 1;
    [BoxGroup("Cloud settings")]
    [SerializeField] private float cloudLifeTime = 10;
    [BoxGroup("Tick settings")]
    [SerializeField] private float tickDamage = 10;
    [MinValue(1)]
    [SerializeField, BoxGroup("Tick settings"), SuffixLabel("sec")] private float tickRate = 1;

    
    private void Start()
    {
        network_Host = ComponentManager<Network_Host>.Value;
    }

    private void OnEnable()
    {
        // The lifetime begins each time the object is enabled.
        StartCoroutine(RemoveCloud());
    }

    private void Update()
    {
        if (!Dravelin_Network.IsHost)
            return;

        tickTimer += Time.deltaTime;

        // The timer resets to 0 rather than subtracting tickRate, so overshoot is dropped: with
        // tickRate 1 and 1.03 s accumulated, the next tick comes a full second later.
        if (tickTimer >= tickRate)
        {
            tickTimer = 0;
            Tick();
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1,0,0,0.5f);
        Gizmos.DrawSphere(transform.position, cloudRadius);
    }


    IEnumerator RemoveCloud()
    {
        yield return new WaitForSeconds(cloudLifeTime);

        if (cloudParticles != null)
        {
            cloudParticles.Stop();

            // Waits frame by frame until no particle remains before destroying the object.
            while(cloudParticles.IsAlive())
            {
                yield return null;
            }
        }
        Destroy(gameObject);
    }

    private void Tick()
    {
        if (!Dravelin_Network.IsHost)
            return;

        List<Network_Player> players = Helper.PlayersWithinRange(transform.position, cloudRadius);
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                var player = players[i];
                if (player == null) continue;

                // network_Host comes from Start, which Unity runs before the first Update, so it
                // is set by the first tick.
                network_Host.DamageEntity(player.Stats, null, tickDamage, player.transform.position, Vector3.up, EntityType.Enemy);
            }
        }
    }
}
