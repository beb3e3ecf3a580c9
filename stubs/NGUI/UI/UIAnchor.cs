// Stands in for NGUI 2.x UIAnchor (with the game's ReCalcPos): keeps the side it sticks to; there is no screen to place it on.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		Center,
	}

	public Side side = Side.Center;

	// Recomputes the position from the screen edges: nothing to do without a screen.
	public void ReCalcPos () { }
}
