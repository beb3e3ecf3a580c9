// Stands in for the FingerGestures plug-in: the scene's FingerGestures object watches the finger (the mouse of the
// Input stand-in) and sends a swipe, a press moved far enough sideways and lifted, to the gesture listeners.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public enum SwipeDirection { Left, Right }

    public delegate void GestureEventHandler(Gesture gesture);

    public static event GestureEventHandler OnGestureEvent;

    public float mMinSwipeDistance = 50f;

    bool mPressed;
    Vector2 mStartPos;

    void Update()
    {
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (Input.GetMouseButton(0) && !mPressed)
        {
            mPressed = true;
            mStartPos = pos;
        }
        else if (!Input.GetMouseButton(0) && mPressed)
        {
            mPressed = false;
            Vector2 move = pos - mStartPos;
            if (Mathf.Abs(move.x) < mMinSwipeDistance || Mathf.Abs(move.x) < Mathf.Abs(move.y)) return;
            SwipeGesture swipe = new SwipeGesture();
            swipe.StartPosition = mStartPos;
            swipe.Direction = move.x < 0 ? SwipeDirection.Left : SwipeDirection.Right;
            GestureEventHandler handler = OnGestureEvent;
            if (handler != null) handler(swipe);
        }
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
