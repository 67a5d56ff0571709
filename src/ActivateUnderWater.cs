/*
 * Shows its own GameObject when the camera is fully submerged and hides it otherwise, or the
 * reverse when reverse is set. It subscribes to the camera submersion action on joining a game
 * rather than in OnEnable, so events still reach it while the object is inactive and can switch it
 * back on. OnEnable reapplies the last known state.
 */
using Sirenix.OdinInspector;
using UltimateWater;
using UnityEngine;

public class ActivateUnderWater : MonoBehaviour, SceneEventInterface
{
    [Title("If reverse, gameobject will be disabled under water")]
    public bool reverse = false;

    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.JoinGame)
        {
            PersonController.CameraSubmersionAction += PersonController_CameraSubmersionStateEvent;
        }
        else if (sceneEvent == SceneEvent.ExitGame)
        {
            PersonController.CameraSubmersionAction -= PersonController_CameraSubmersionStateEvent;
        }
    }

    private void OnEnable()
    {
        SetActiveState();
    }

    public bool activeScript = true;

    private SubmersionState submersionState;
    private void PersonController_CameraSubmersionStateEvent(SubmersionState state)
    {
        submersionState = state;
        SetActiveState();
    }

    void SetActiveState()
    {
        // With activeScript off, the object stays in whatever active state it has.
        if (!activeScript) return;
        if (this.gameObject == null) return;

        // Only full submersion counts as under water; every other state counts as above it.
        bool b = submersionState == SubmersionState.Full;

        if (reverse) b = !b;

        if (this.gameObject.activeSelf != b)
        {
            this.gameObject.SetActive(b);
        }
    }
}
