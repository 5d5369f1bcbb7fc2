/*
 * Forwards every EasyTouch touch-start gesture to GameController.SimpleTap. It subscribes in Awake
 * and unsubscribes in OnDestroy so the static event drops this object.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class TouchController : MonoBehaviour
{
    void Awake()
    {
        EasyTouch.On_TouchStart += On_SimpleTap;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= On_SimpleTap;
    }

    /// <summary>
    /// easy touch tap down
    /// </summary>
    private void On_SimpleTap(Gesture gesture)
    {
        GameController.SimpleTap(gesture);
    }
}
