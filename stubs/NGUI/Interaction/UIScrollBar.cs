// Stands in for NGUI 2.x UIScrollBar (with the game's SetDoNotScaleFG): keeps whether its thumb keeps its own size.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	[SerializeField] bool mDoNotScaleFG = false;

	// Keeps the foreground (thumb) at its own size instead of scaling it with the content.
	public void SetDoNotScaleFG (bool doNotScale)
	{
		mDoNotScaleFG = doNotScale;
	}
}
