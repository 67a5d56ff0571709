public enum AI_NetworkBehaviourType
{
    StoneBird,
    PufferFish,
    Charger
}
