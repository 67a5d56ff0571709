/*
 * Drives a running game through the GameTest helpers to check player movement, swimming, mouse
 * look, crouching, sprinting, death and a few player-side components. Each test calls StartGame
 * and sets input with Input.SetAxis or Input.SetKey. It then advances simulated time with Run,
 * RunUntil or Engine.RunFrame and asserts on the player's transform, its PersonController or scene
 * objects. Input set this way stays in effect until it is reset, so tests release whatever they
 * press. PlayerTests checks behaviour seen from outside, and PlayerRuleTests checks specific rules
 * such as cooldowns, clamps and ceilings.
 */
using System;
using Steamworks;
using UltimateWater;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// Read again on each access, so it follows whichever world the latest StartGame built.
    /// </summary>
    private PersonController Person => world.player.Controller;

    /// <summary>
    /// Resets the axis to zero after the run so later steps in the same test start with no leftover
    /// input.
    /// </summary>
    private void Hold(string axis, float value, float seconds)
    {
        Input.SetAxis(axis, value);
        Run(seconds);
        Input.SetAxis(axis, 0f);
    }

    [Fact]
    public void APlayerWalksForwardOnTheRaftAndStaysOnIt()
    {
        StartGame();
        // The player starts parented to lockedPivot, so localPosition is measured in the raft's
        // frame.
        Assert.Same(world.lockedPivot, world.player.transform.parent);
        Vector3 start = world.player.transform.localPosition;
        Hold("Walk", 1f, 0.5f);
        Vector3 moved = world.player.transform.localPosition - start;
        // Half a second of full forward input should cover 1.3 to 1.6 local units, about 2.6 to
        // 3.2 per second, with almost no sideways drift.
        Assert.InRange(moved.z, 1.3f, 1.6f);
        Assert.InRange(Mathf.Abs(moved.x), 0f, 0.01f);
        Assert.Same(world.lockedPivot, world.player.transform.parent);
        Assert.Equal(ControllerType.Ground, Person.controllerType);
        Assert.True(GameScene.Network.GetLocalPlayer().GetComponentInChildren<FMODUnity.StudioEventEmitter>().IsPlaying());
    }

    [Fact]
    public void APlayerWhoStepsOffTheRaftSwims()
    {
        StartGame();
        // Records the last state raised on the static CameraSubmersionAction event; the finally
        // block unsubscribes so the listener cannot outlive the test.
        SubmersionState heard = SubmersionState.None;
        Action<SubmersionState> listener = s => heard = s;
        PersonController.CameraSubmersionAction += listener;
        try
        {
            // Walking 1.5 seconds carries the player past the raft edge, and RunUntil then allows
            // up to 2 more seconds for the switch to the Water controller.
            Hold("Walk", 1f, 1.5f);
            Assert.True(RunUntil(() => Person.controllerType == ControllerType.Water, 2f));
            Assert.Equal(SubmersionState.Full, heard);
            Assert.Null(world.player.transform.parent);

            // Holding Space rises until the camera is out of the water; after release the float
            // helper should hold the player at y = 0 to two decimals.
            Input.SetKey(KeyCode.Space, true);
            Assert.True(RunUntil(() => Person.SubmersionState == SubmersionState.None, 5f));
            Input.SetKey(KeyCode.Space, false);
            Run(0.5f);
            Assert.True(world.player.Controller.waterFloatDravelin.setToSurface);
            Assert.Equal(0f, world.player.transform.position.y, 2);
            // Half a second of LeftControl must take the swimmer below -0.5.
            Input.SetKey(KeyCode.LeftControl, true);
            Run(0.5f);
            Input.SetKey(KeyCode.LeftControl, false);
            Assert.True(world.player.transform.position.y < -0.5f);
        }
        finally
        {
            PersonController.CameraSubmersionAction -= listener;
        }
    }

    [Fact]
    public void MouseLookTurnsTheViewOnlyWithNoMenuOpen()
    {
        StartGame();
        Transform camera = world.player.CameraTransform;
        // A mouse delta of (30, -20) yaws the body by 30 and shows up as +20 on the camera's local
        // pitch.
        Look(30f, -20f);
        Assert.Equal(30f, world.player.transform.eulerAngles.y, 2);
        Assert.Equal(20f, camera.localEulerAngles.x, 2);
        // With the pause menu active the same input is ignored and yaw stays at 30.
        CanvasHelper.ActiveMenu = PanelType.PauseMenu;
        Look(30f, -20f);
        Assert.Equal(30f, world.player.transform.eulerAngles.y, 2);
        CanvasHelper.ActiveMenu = PanelType.HUD;
        // With sensitivity 2 and inverted Y, Look(10, -5) adds 20 to the yaw (30 to 50) and takes
        // 10 off the pitch (20 to 10).
        ComponentManager<Settings>.Value.controls.MouseSensitivity = 2f;
        ComponentManager<Settings>.Value.controls.InvertMouseY = true;
        Look(10f, -5f);
        Assert.Equal(50f, world.player.transform.eulerAngles.y, 2);
        Assert.Equal(10f, camera.localEulerAngles.x, 2);
    }

    [Fact]
    public void UnderWaterObjectsFollowTheCamerasSubmersion()
    {
        GameObject underWater = null, aboveWater = null;
        StartGame(Host, () =>
        {
            underWater = new GameObject("UnderWaterFog");
            underWater.AddComponent<ActivateUnderWater>();
            aboveWater = new GameObject("Sun");
            // The sun is inactive while the component is added and its reverse flag is set, so
            // Unity runs the component's Awake and OnEnable only after reverse is true.
            aboveWater.SetActive(false);
            aboveWater.AddComponent<ActivateUnderWater>().reverse = true;
            aboveWater.SetActive(true);
        });
        Run(0.1f);
        Assert.False(underWater.activeSelf);
        Assert.True(aboveWater.activeSelf);
        PutInWater(world.player, PlayerInWater);
        Assert.True(underWater.activeSelf);
        Assert.False(aboveWater.activeSelf);
        // Standing height above the water (y 1.52) should turn the underwater object off again.
        world.player.transform.position = new Vector3(0f, 1.52f, 0f);
        Run(0.1f);
        Assert.False(underWater.activeSelf);

        // After ExitGame is sent, submerging no longer turns the object on.
        GameManager.SendSceneEvent(SceneEvent.ExitGame);
        PutInWater(world.player, PlayerInWater);
        Assert.False(underWater.activeSelf);
    }

    [Fact]
    public void TheEdgeCheckerFindsTheRaftEdgeInFrontOfASwimmer()
    {
        StartGame();
        // Facing 180 degrees points the swimmer at z 3.3 back toward the raft, where the checker
        // should find the Deck collider; at z 6 the flag and the edge clear.
        Look(180f, 0f);
        PutInWater(world.player, new Vector3(0f, 0f, 3.3f));
        JumpOutOfWaterChecker checker = world.player.GetComponentInChildren<JumpOutOfWaterChecker>();
        Assert.True(checker.isCloseToEdge);
        Assert.Equal("Deck", checker.edge.name);
        world.player.transform.position = new Vector3(0f, 0f, 6f);
        Run(0.1f);
        Assert.False(checker.isCloseToEdge);
        Assert.Null(checker.edge);
    }

    [Fact]
    public void ACreatureLeansIntoItsTurns()
    {
        StartGame();
        Transform flyer = new GameObject("Flyer").transform;
        flyer.gameObject.AddComponent<AI_Movement_Lean>();
        // A steady yaw of 2 degrees per frame for 150 frames should settle into a roll of -46 to
        // -40, read as a signed angle through DeltaAngle.
        for (int i = 0; i < 150; i++)
        {
            flyer.rotation = Quaternion.AngleAxis(2f, Vector3.up) * flyer.rotation;
            Engine.RunFrame(GameScene.DeltaTime);
        }
        Assert.InRange(Mathf.DeltaAngle(0f, flyer.localEulerAngles.z), -46f, -40f);
        // A slow counter-turn of -0.2 degrees per frame for 200 frames lets the roll relax to
        // between -5 and 0.
        for (int i = 0; i < 200; i++)
        {
            flyer.rotation = Quaternion.AngleAxis(-0.2f, Vector3.up) * flyer.rotation;
            Engine.RunFrame(GameScene.DeltaTime);
        }
        Assert.InRange(Mathf.DeltaAngle(0f, flyer.localEulerAngles.z), -5f, 0f);
    }
}

public class PlayerRuleTests : GameTest
{
    private PersonController Person => world.player.Controller;

    [Fact]
    public void JumpsWaitForTheJumpCooldown()
    {
        StartGame();
        // A jump speed of 2 makes a jump frame recognisable by yVelocity being exactly 2. Over 50
        // held frames there should be 3 or 4 jumps, each at least 0.3 seconds after the last.
        Person.jumpSpeed = 2f;
        System.Collections.Generic.List<float> jumps = new System.Collections.Generic.List<float>();
        Input.SetKey(KeyCode.Space, true);
        for (int i = 0; i < 50; i++)
        {
            Engine.RunFrame(GameScene.DeltaTime);
            if (Person.yVelocity == 2f) jumps.Add(Time.time);
        }
        Input.SetKey(KeyCode.Space, false);
        Assert.InRange(jumps.Count, 3, 4);
        for (int i = 1; i < jumps.Count; i++)
        {
            Assert.True(jumps[i] - jumps[i - 1] >= 0.3f);
        }
    }

    [Fact]
    public void ACrouchingPlayerStaysDownUnderALowCeiling()
    {
        StartGame();
        // A second of crouching halves the controller height from 1.8 to 0.9 and lowers
        // playerPivot below 0.3.
        Input.SetKey(KeyCode.C, true);
        Run(1f);
        Assert.True(Person.crouching);
        Assert.Equal(0.9f, Person.controller.height);
        Assert.True(world.player.playerPivot.localPosition.y < 0.3f);
        // A raft-layer box 0.7 above the player is below standing height, so releasing C must keep
        // the player crouched until the box is destroyed.
        GameObject ceiling = new GameObject("Ceiling") { layer = LayerMasks.Layer_Raft };
        ceiling.transform.position = world.player.transform.position + Vector3.up * 0.7f;
        ceiling.AddComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 2f);
        Input.SetKey(KeyCode.C, false);
        Run(0.2f);
        Assert.True(Person.crouching);
        UnityEngine.Object.Destroy(ceiling);
        Run(0.2f);
        Assert.False(Person.crouching);
        Assert.Equal(1.8f, Person.controller.height);
    }

    [Fact]
    public void APlayerOnTheRaftNeverSwims()
    {
        StartGame();
        // While parented to the raft, even Full submersion keeps the Ground controller. Once
        // unparented, a Partial report switches to Water and the state is recorded as Full.
        Person.CameraSubmersionChanged(SubmersionState.Full, true);
        Assert.Equal(ControllerType.Ground, Person.controllerType);
        world.player.transform.SetParent(null);
        Person.CameraSubmersionChanged(SubmersionState.Partial, true);
        Assert.Equal(ControllerType.Water, Person.controllerType);
        Assert.Equal(SubmersionState.Full, Person.SubmersionState);
    }

    [Fact]
    public void SprintingIsFasterUnlessWellbeingIsBad()
    {
        StartGame();
        // Sprinting with normal wellbeing covers 1.4 to 1.6 in 0.25 seconds, about 6 per second.
        // With Bad wellbeing it covers only 0.3 to 0.45, less than the walking pace the first test
        // expects.
        Input.SetKey(KeyCode.LeftShift, true);
        float sprint = Walked(0.25f);
        Stat_WellBeing.Factor = WellBeing.Bad;
        float bad = Walked(0.25f);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.InRange(sprint, 1.4f, 1.6f);
        Assert.InRange(bad, 0.3f, 0.45f);
    }

    /// <summary>
    /// Resets the player to local (0, 1.52, -2) and allows 0.05 seconds to settle before measuring,
    /// so repeated calls start from the same spot.
    /// </summary>
    private float Walked(float seconds)
    {
        world.player.transform.localPosition = new Vector3(0f, 1.52f, -2f);
        Run(0.05f);
        float start = world.player.transform.localPosition.z;
        Input.SetAxis("Walk", 1f);
        Run(seconds);
        Input.SetAxis("Walk", 0f);
        return world.player.transform.localPosition.z - start;
    }

    [Fact]
    public void MouseLookClampsThePitch()
    {
        StartGame();
        // Pitch is clamped to ±60: -100 stops at 60, and +200 stops at -60, which localEulerAngles
        // reports as 300 and DeltaAngle converts back.
        Look(0f, -100f);
        Assert.Equal(60f, world.player.CameraTransform.localEulerAngles.x, 2);
        Look(0f, 200f);
        Assert.Equal(-60f, Mathf.DeltaAngle(0f, world.player.CameraTransform.localEulerAngles.x), 2);
        // ClampAngle first shifts the angle once by 360 and then clamps it: -400 becomes -40; -800
        // becomes -440 and is clamped to -360; 390 becomes 30 inside ±60.
        Assert.Equal(-40f, MouseLook.ClampAngle(-400f, -360f, 360f));
        Assert.Equal(-360f, MouseLook.ClampAngle(-800f, -360f, 360f));
        Assert.Equal(30f, MouseLook.ClampAngle(390f, -60f, 60f));
    }

    [Fact]
    public void ADeadPlayerLiesStillOnTheRaftOrFallsInTheOpen()
    {
        StartGame();
        // At zero health the CharacterController is disabled but the body stays on the raft. Moved
        // into the open at (20, 5, 0), it is unparented and falls below 4.5 within 0.3 seconds.
        world.player.Stats.stat_health.Value = 0f;
        Run(0.5f);
        Assert.False(Person.controller.enabled);
        Assert.Same(world.lockedPivot, world.player.transform.parent);
        world.player.transform.position = new Vector3(20f, 5f, 0f);
        Run(0.3f);
        Assert.Null(world.player.transform.parent);
        Assert.True(world.player.transform.position.y < 4.5f);
    }
}
