using System;
using UnityEngine;

/// <summary>
/// The flags occupy bits 24 to 26, so no flag uses bits 0 to 23. For example, FlipX | Rot90 is
/// 16777216 + 67108864 = 83886080.
/// </summary>
[System.FlagsAttribute]
public enum tk2dTileFlags : int {
	None = 0,
	
    FlipX = 1 << 24,
    FlipY = 1 << 25,
    Rot90 = 1 << 26
};

namespace AnimationOrTween
{
	/// <summary>
	/// Direction that the tweening takes place in.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Play the tween animation in reverse.
		/// </summary>

		Reverse = -1,

		/// <summary>
		/// The direction will be determined by the tween's current state.
		/// </summary>

		Toggle = 0,

		/// <summary>
		/// Play the tween animation from beginning to end.
		/// </summary>

		Forward = 1,
	}

	/// <summary>
	/// Possible animation conditions.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// Numbered implicitly from OnClick = 0 to OnSelectFalse = 13. Unity serializes enum fields
		/// by number, so reordering changes what saved fields mean.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// When the tween is finished, it can disable itself.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// The values -1, 0 and 1 line up with Direction's Reverse, Toggle and Forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// When the tween gets enabled, it can force other actions.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Previous state is not checked, nor is it modified.
		/// </summary>

		DoNothing = 0,

		/// <summary>
		/// Force-enable the tween so it can play.
		/// </summary>

		EnableThenPlay,
	}
}
