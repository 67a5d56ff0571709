/// <summary>
/// The layers the game's colliders sit on, and the masks built from them.
/// </summary>
public static class LayerMasks
{
    public const int Layer_Raft = 9;
    public const int Layer_Land = 10;
    public const int Layer_Obstruction = 11;
    public const int Layer_ProjectileObstruction = 12;

    public const int MASK_GroundMask = 1 << Layer_Raft | 1 << Layer_Land;
    public const int MASK_GroundMask_NonRaft = 1 << Layer_Land;
    public const int MASK_Obstruction = 1 << Layer_Raft | 1 << Layer_Land | 1 << Layer_Obstruction | 1 << Layer_ProjectileObstruction;
    public const int MASK_ProjectileObstruction = 1 << Layer_ProjectileObstruction;
}
