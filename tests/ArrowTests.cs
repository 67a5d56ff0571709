/*
 * Game tests for arrows and the stationary anchor, plus settings-asset tests that need no running
 * game. Each game test starts a world through GameTest, advances simulated time with Run or
 * RunUntil, and asserts on health, parenting, Rigidbody flags and active state. The tests that
 * involve two peers call StartGame once per peer in turn and carry a value from one game (a hit
 * point, an anchor) into the next to compare them. AssetTests works on ScriptableObject instances
 * and on the static QualitySettings directly.
 */
using Steamworks;
using UnityEngine;
using Xunit;

public class ArrowTests : GameTest
{
    /// <summary>
    /// Spawns the arrow prefab at from, turned to face along force, and writes the field named
    /// removeTime through GameScene.Set so a test can shorten it (1 s and 0.5 s below, 10 s by
    /// default). Then it fires the arrow for shooter.
    /// </summary>
    private Arrow Shoot(Vector3 from, Vector3 force, Network_Player shooter, float removeTime = 10f)
    {
        Arrow arrow = Object.Instantiate(world.arrowPrefab, from, Quaternion.LookRotation(force));
        arrow.ObjectIndex = 40u;
        GameScene.Set(arrow, "removeTime", removeTime);
        arrow.Shoot(force, shooter);
        return arrow;
    }

    private static Rigidbody Body(Arrow arrow)
    {
        return arrow.GetComponent<Rigidbody>();
    }

    [Fact]
    public void AnArrowShotAtACreatureHurtsItAndSticksInIt()
    {
        StartGame();
        AI_NetworkBehaviour charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 5f, 60f));
        Arrow arrow = Shoot(new Vector3(60f, 5f, 56f), new Vector3(0f, 0f, 60f), world.player);
        Run(0.2f);
        // A charger that is not hit keeps 10 health (see the other-player test below), so 6 means
        // this arrow dealt 4.
        Assert.Equal(6f, charger.networkEntity.stat_health.Value);
        // Sticking shows as three effects together: the arrow is parented to the charger, its body
        // turns kinematic and its second BoxCollider is switched on (the pool reset later switches
        // it off).
        Assert.Same(charger.transform, arrow.transform.parent);
        Assert.True(Body(arrow).isKinematic);
        Assert.True(arrow.GetComponents<BoxCollider>()[1].enabled);
        // Moving the charger one unit up and running again must leave the arrow's local position
        // untouched, so the arrow rides with its parent instead of being simulated on its own.
        Vector3 stuck = arrow.transform.localPosition;
        charger.transform.position += Vector3.up;
        Run(0.1f);
        Assert.Equal(stuck, arrow.transform.localPosition);
    }

    [Fact]
    public void AnArrowInTheWaterSlowsSinksAndFreezesThenGoesBackToThePool()
    {
        StartGame();
        // Fired from 1 unit up, angled down by (0, -5, 5), with removeTime 1 s so that the freeze
        // and the deactivation both fall inside the test's 3.1 s.
        Arrow arrow = Shoot(new Vector3(60f, 1f, 60f), new Vector3(0f, -5f, 5f), world.player, 1f);
        Run(0.5f);
        // Half a second in, the water state is on: gravity is off and drag is replaced by
        // waterDrag, while the body still moves.
        Assert.False(Body(arrow).useGravity);
        Assert.Equal(arrow.waterDrag, Body(arrow).drag);
        Assert.False(Body(arrow).isKinematic);
        Run(1f);
        Assert.True(Body(arrow).isKinematic);
        // After isKinematic is set, the arrow must still sink, by 0.4 to 0.6 units over the next
        // half second.
        float y = arrow.transform.position.y;
        Run(0.5f);
        Assert.InRange(y - arrow.transform.position.y, 0.4f, 0.6f);
        Assert.True(arrow.gameObject.activeSelf);
        // The arrow is still active at 2.0 s but inactive by 3.1 s; this 1.1 s window is just over
        // the 1 s removeTime given to Shoot.
        Run(1.1f);
        Assert.False(arrow.gameObject.activeSelf);
    }

    [Fact]
    public void AnArrowThatSurfacesAgainIsNotFrozen()
    {
        StartGame();
        Arrow arrow = Shoot(new Vector3(60f, 0.5f, 60f), new Vector3(0f, -2f, 1f), world.player);
        Run(0.5f);
        Assert.False(Body(arrow).useGravity);
        // Teleporting high up with an upward velocity must restore gravity and keep the body
        // non-kinematic, so leaving the water cancels the freeze that the water test sees by 1.5
        // s.
        arrow.transform.position = new Vector3(60f, 30f, 60f);
        Body(arrow).velocity = new Vector3(0f, 1f, 1f);
        Run(1f);
        Assert.True(Body(arrow).useGravity);
        Assert.False(Body(arrow).isKinematic);
    }

    [Fact]
    public void TheOtherPeersArrowLandsWhereTheShootersHit()
    {
        Vector3 hit = Vector3.zero;
        StartGame(Host, () => Join(Client));
        StartGame(Client, () => Join(Host));
        Arrow arrow = Shoot(new Vector3(1f, 3f, 1f), new Vector3(0f, -30f, 0f), world.player);
        Run(0.2f);
        // The arrow has been seen stuck on the object named Deck. The hit is stored in
        // world.lockedPivot's local space, the same space in which the copy's localPosition is
        // compared at the end.
        hit = world.lockedPivot.InverseTransformPoint(arrow.transform.position);
        Assert.Equal("Deck", arrow.transform.parent.name);

        Arrow copy = null;
        // The copy is fired with zero force, which makes LookRotation return identity, for the
        // player that Join(Client) returns. No Run follows, so the asserts demand that it is
        // already stuck under lockedPivot at the recorded hit point.
        StartGame(Host, () => copy = Shoot(new Vector3(1f, 3f, 1f), Vector3.zero, Join(Client)));
        Assert.True(Body(copy).isKinematic);
        Assert.Same(world.lockedPivot, copy.transform.parent);
        AssertNear(hit, copy.transform.localPosition);
    }

    [Fact]
    public void AnArrowOfAnotherPlayerHurtsNothingAndIsResetInThePool()
    {
        StartGame();
        Network_Player other = Join(Client);
        AI_NetworkBehaviour charger = Spawn(AI_NetworkBehaviourType.Charger, new Vector3(60f, 5f, 60f));
        Arrow arrow = Shoot(new Vector3(60f, 5f, 56f), new Vector3(0f, 0f, 60f), other);
        Run(0.2f);
        // Health stays at its starting 10 and the arrow gets no parent, so from this peer another
        // player's arrow neither deals damage nor sticks.
        Assert.Equal(10f, charger.networkEntity.stat_health.Value);
        Assert.Null(arrow.transform.parent);

        // Shot straight down from 3 units up with removeTime 0.5 s. It sticks within 0.2 s and is
        // expected to be deactivated 0.5 s later.
        Arrow mine = Shoot(new Vector3(1f, 3f, 1f), new Vector3(0f, -30f, 0f), world.player, 0.5f);
        Run(0.2f);
        Assert.True(Body(mine).isKinematic);
        Run(0.5f);
        // Deactivation also resets the arrow for reuse: it is unparented and non-kinematic,
        // gravity is back on, the sticking collider is off and the trail renderer is on again.
        Assert.False(mine.gameObject.activeSelf);
        Assert.Null(mine.transform.parent);
        Assert.False(Body(mine).isKinematic);
        Assert.True(Body(mine).useGravity);
        Assert.False(mine.GetComponents<BoxCollider>()[1].enabled);
        Assert.True(mine.GetComponent<TrailRenderer>().enabled);

        // Re-fired through Arrow.Shoot directly, without the helper, so removeTime is not written
        // again. The reused arrow must still be deactivated within 1.6 s.
        mine.gameObject.SetActive(true);
        mine.transform.position = new Vector3(60f, 30f, -60f);
        mine.Shoot(new Vector3(0f, 1f, 0f), world.player);
        Run(1.6f);
        Assert.False(mine.gameObject.activeSelf);
    }
}

public class AnchorTests : GameTest
{
    /// <summary>
    /// Builds the anchor block at (2.5, 1, 0) with fixed ids 50u, 51u and 52u. Every game in a test
    /// calls it with the same arguments, so each peer gets a matching anchor.
    /// </summary>
    private Anchor_Stationary PlaceAnchor()
    {
        Block block = world.player.BlockCreator.CreateBlock(world.anchorItem, new Vector3(2.5f, 1f, 0f), Vector3.zero, 0, false, 50u, 51u, 52u);
        return block.GetComponent<Anchor_Stationary>();
    }

    /// <summary>
    /// Stands the player 1.5 units from the anchor along x, waits 0.1 s, turns the view with
    /// Look(90, -40) and presses E, the key the anchor's prompt names.
    /// </summary>
    private void LookAndUse()
    {
        world.player.transform.position = new Vector3(1f, 1.52f, 0f);
        Run(0.1f);
        Look(90f, -40f);
        Press(KeyCode.E);
    }

    [Fact]
    public void TheAnchorDropsToTheBottomHoldsTheRaftAndIsWeighedUpAgain()
    {
        StartGame();
        Anchor_Stationary anchor = UseNewAnchor();
        // Right after use, the anchor is dropping and cannot be used again until it reaches the
        // bottom, which must happen within 6 s.
        Assert.True(anchor.DroppingAnchor);
        Assert.False(anchor.CanUse);
        Assert.True(RunUntil(() => anchor.AtBottom, 6f));
        Assert.True(anchor.CanUse);
        // At the bottom, the anchor has no parent and sits 19 to 20.5 units below zero, held by a
        // joint 19 to 23 long, and half a second later the raft has stopped.
        Assert.Null(anchor.GetAnchorTransform().parent);
        Assert.InRange(anchor.GetAnchorTransform().position.y, -20.5f, -19f);
        Assert.InRange(anchor.JointDistance, 19f, 23f);
        Assert.Same(world.lockedPivot, Find<ParticleSystem>(p => p.name == "WaterSplash_Hook").transform.parent);
        Run(0.5f);
        Assert.Equal(Vector3.zero, world.raft.Velocity);
        Assert.Equal("E: Weigh anchor", ComponentManager<DisplayTextManager>.Value.GetComponentInChildren<UnityEngine.UI.Text>().text);

        // E clears AtBottom. Once the anchor is usable again, the joint length is 0 or less, the
        // anchor sits within 0.01 of its rope connection point and the raft moves again.
        Press(KeyCode.E);
        Assert.False(anchor.AtBottom);
        Assert.True(RunUntil(() => anchor.CanUse, 6f));
        Assert.True(anchor.JointDistance <= 0f);
        Run(0.5f);
        Assert.InRange(Vector3.Distance(anchor.GetAnchorTransform().position, anchor.RopeConnectionPoint.position), 0f, 0.01f);
        Assert.NotEqual(Vector3.zero, world.raft.Velocity);
    }

    [Fact]
    public void AClientsUseGoesThroughTheHostToEveryone()
    {
        StartGame(Client, () => Join(Host));
        Anchor_Stationary asked = PlaceAnchor();
        LookAndUse();
        Run(0.5f);
        // In the client's own game, the use changes nothing locally: there is no drop and no joint
        // length.
        Assert.False(asked.DroppingAnchor);
        Assert.Equal(0f, asked.JointDistance);

        Anchor_Stationary hostAnchor = null;
        StartGame(Host, () =>
        {
            hostAnchor = PlaceAnchor();
            Join(Client);
        });
        // In the host's game, with the client joined, the anchor does reach the bottom within 6 s.
        Assert.True(RunUntil(() => hostAnchor.AtBottom, 6f));

        Anchor_Stationary clientAnchor = null;
        StartGame(Client, () => clientAnchor = PlaceAnchor());
        // No Run here: right after StartGame, the client's anchor must already be at the bottom
        // with the host's joint length and position.
        Assert.True(clientAnchor.AtBottom);
        Assert.Equal(hostAnchor.JointDistance, clientAnchor.JointDistance);
        AssertNear(hostAnchor.GetAnchorTransform().position, clientAnchor.GetAnchorTransform().position);
    }

    [Fact]
    public void TheHostRefusesAUseWhileTheAnchorIsBusy()
    {
        StartGame();
        Anchor_Stationary anchor = UseNewAnchor();
        Run(0.2f);
        // A use message from the client arrives while the anchor is still dropping. Deserialize
        // answers false and the drop goes on, and a local E press is refused the same way.
        Message_NetworkBehaviour use = new Message_NetworkBehaviour(Messages.StationaryAnchorUse, anchor);
        Assert.False(anchor.Deserialize(use, new CSteamID(Client)));
        Assert.True(anchor.DroppingAnchor);
        Press(KeyCode.E);
        Assert.True(anchor.DroppingAnchor);
    }

    [Fact]
    public void ASettledAnchorsMessageIsAppliedOnlyAtTheBottomAndItMovesWithTheWorld()
    {
        StartGame(Client);
        Anchor_Stationary anchor = PlaceAnchor();
        Run(0.1f);
        Transform target = new GameObject("Bottom").transform;
        target.position = new Vector3(4f, -20f, 1f);
        // A create message whose flag is false is refused and leaves the anchor off the bottom
        // with joint length 0. The same message with true settles it at target with joint length
        // 21.
        Assert.False(anchor.Deserialize(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, anchor, target, false, 21f), new CSteamID(Host)));
        Assert.False(anchor.AtBottom);
        Assert.Equal(0f, anchor.JointDistance);
        anchor.Deserialize(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, anchor, target, true, 21f), new CSteamID(Host));
        Assert.True(anchor.AtBottom);
        Assert.Equal(21f, anchor.JointDistance);
        Assert.Equal(target.position, anchor.GetAnchorTransform().position);

        // ResetToCenter(10, -5) moves the anchor with the world: (4, -20, 1) becomes (4 - 10, -20,
        // 1 + 5) = (-6, -20, 6).
        world.worldManager.ResetToCenter(10f, -5f);
        AssertNear(new Vector3(-6f, -20f, 6f), anchor.GetAnchorTransform().position);
    }
}

public class AssetTests
{
    [Fact]
    public void GraphicsSettingsGoIntoTheEngineAndBack()
    {
        // Low texture quality must come out as masterTextureLimit 2, and TwoCascades as
        // shadowCascades 2.
        GraphicsSettingsAsset asset = ScriptableObject.CreateInstance<GraphicsSettingsAsset>();
        asset.textureQuality = TextureQuality.Low;
        asset.shadowQuality = ShadowQuality.HardOnly;
        asset.shadowCascadeType = ShadowCascadeType.TwoCascades;
        asset.shadowDistance = 80f;
        asset.ApplyGraphicsSettingsToEngine();
        Assert.Equal(2, QualitySettings.masterTextureLimit);
        Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
        Assert.Equal(2, QualitySettings.shadowCascades);
        Assert.Equal(80f, QualitySettings.shadowDistance);

        // A fresh asset filled by CopyToCurrentQuality reads back the static QualitySettings just
        // written, which closes the round trip.
        GraphicsSettingsAsset copy = ScriptableObject.CreateInstance<GraphicsSettingsAsset>();
        copy.CopyToCurrentQuality();
        Assert.Equal(TextureQuality.Low, copy.textureQuality);
        Assert.Equal(ShadowCascadeType.TwoCascades, copy.shadowCascadeType);
        Assert.Equal(80f, copy.shadowDistance);
    }

    [Fact]
    public void SpawnerSettingsAreChosenByPlayerCountWithAFallback()
    {
        // The fallback spans 1 to 8 and comes first, yet a count of 1 returns solo, so a specific
        // match wins over the fallback. The fallback answers for 6, which no other range covers.
        ObjectSpawnerAssetSettings fallback = new ObjectSpawnerAssetSettings { fallback = true, minPlayerCount = 1, maxPlayerCount = 8 };
        ObjectSpawnerAssetSettings solo = new ObjectSpawnerAssetSettings { minPlayerCount = 1, maxPlayerCount = 1 };
        ObjectSpawnerAssetSettings group = new ObjectSpawnerAssetSettings { minPlayerCount = 2, maxPlayerCount = 4 };
        ObjectSpawnerAsset asset = ScriptableObject.CreateInstance<ObjectSpawnerAsset>();
        GameScene.Set(asset, "settings", new[] { fallback, solo, group });
        Assert.Same(solo, asset.GetSettings(1));
        Assert.Same(group, asset.GetSettings(4));
        Assert.Same(fallback, asset.GetSettings(6));
    }

    [Fact]
    public void ACameraShakeIsBuiltFromTheAsset()
    {
        CameraShakerAsset asset = ScriptableObject.CreateInstance<CameraShakerAsset>();
        asset.magnitude = 2f;
        asset.roughness = 3f;
        asset.fadeInTime = 0.1f;
        asset.fadeOutTime = 0.5f;
        asset.positionInfluence = Vector3.one;
        asset.rotationInfluence = Vector3.up;
        // ShakerInstance builds the shake from the asset's fields, and magnitude, roughness,
        // fade-out and both influences must carry over unchanged.
        EZCameraShake.CameraShakeInstance shake = asset.ShakerInstance;
        Assert.Equal(2f, shake.Magnitude);
        Assert.Equal(3f, shake.Roughness);
        Assert.Equal(0.5f, shake.FadeOutDuration);
        Assert.Equal(Vector3.one, shake.PositionInfluence);
        Assert.Equal(Vector3.up, shake.RotationInfluence);
    }

    [Fact]
    public void ABrushNeedsAFirstPrefabAndAParentAndClampsItsIndex()
    {
        // With no prefabs, the index reads 0 even when set to 5, and the brush reports no valid
        // prefabs.
        BrushAsset brush = ScriptableObject.CreateInstance<BrushAsset>();
        brush.CurrentPrefabIndex = 5;
        Assert.Equal(0, brush.CurrentPrefabIndex);
        Assert.False(brush.HasValidPrefabs);
        // Only the first slot holds a prefab, which is enough for HasValidPrefabs. Painting also
        // needs paintParentName.
        brush.prefabs.Add(new GameObject("Rock").transform);
        brush.prefabs.Add(null);
        brush.prefabs.Add(null);
        Assert.True(brush.HasValidPrefabs);
        Assert.False(brush.IsValidToPaintWith);
        brush.paintParentName = "Rocks";
        Assert.True(brush.IsValidToPaintWith);
        // With three slots, the index is clamped to -1 through 2: 5 gives 2, -4 gives -1, and 1
        // stays 1.
        brush.CurrentPrefabIndex = 5;
        Assert.Equal(2, brush.CurrentPrefabIndex);
        brush.CurrentPrefabIndex = -4;
        Assert.Equal(-1, brush.CurrentPrefabIndex);
        brush.CurrentPrefabIndex = 1;
        Assert.Equal(1, brush.CurrentPrefabIndex);
    }
}
