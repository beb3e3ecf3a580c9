/*
 * Sets the text of the UILabel on this object, then runs the inherited linear move, so the text
 * travels from startPos by the offset dest before the move ends it.
 */
using UnityEngine;

public class SKActionLabelMove : SKActionMove {

    public void StartAction(string text, Transform parent, Vector3 startPos, float delay, float speed, Vector3 dest)
    {
        // Needs a UILabel on this same object; without one label is null and the next line throws.
        UILabel label = gameObject.GetComponent<UILabel>();
        label.text = text;

        StartAction(parent, startPos, delay, speed, dest);
    }
}
