// Stands in for 2D Toolkit's tk2dSprite: a sprite that keeps its colour.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
    Color mColor = new Color(1f, 1f, 1f, 1f);

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }
}
