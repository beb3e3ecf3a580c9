/*
 * Subclasses NGUI's UIButtonTween without adding members, so it behaves exactly like its base.
 */
using UnityEngine;

public class KNGUI_ButtonTween : UIButtonTween
{
}
