// Stands in for the FingerGestures plug-in: the gesture event that KChargePanel listens to; nothing here detects gestures.
using UnityEngine;

public class FingerGestures
{
    public enum SwipeDirection { Left, Right }

    public delegate void GestureEventHandler(Gesture gesture);

    public static event GestureEventHandler OnGestureEvent;

    // For a test or the player: passes a recognised gesture on to the listeners.
    public static void RaiseGestureEvent(Gesture gesture)
    {
        GestureEventHandler handler = OnGestureEvent;
        if (handler != null) handler(gesture);
    }
}

public class Gesture
{
    public Vector2 StartPosition { get; set; }
}

public class SwipeGesture : Gesture
{
    public FingerGestures.SwipeDirection Direction { get; set; }
}
