/*
 * Shows or hides the two arrow objects from how far the drag panel has scrolled and how long its
 * grid's content is. The previous arrow shows once the view has moved past the start, and the next
 * arrow while content lies past the view's far edge. This is rechecked every frame, and both
 * arrows stay hidden until SetEnable(true).
 */
using UnityEngine;

/// <summary>
/// 拖动面板的提示箭头：内容超出可视区域时，提示还可以向前/向后拖动。
/// </summary>
public class KDragPanelHintArrow : MonoBehaviour
{
	public UIDraggablePanel mDragPanel;
	public GameObject mArrow_Prev;
	public GameObject mArrow_Next;

	private bool mEnable = false;
	private UIGrid mGrid;

	public void SetEnable(bool enable)
	{
		this.mEnable = enable;
		this.UpdateArrow();
	}

	void Update()
	{
		this.UpdateArrow();
	}

	private void UpdateArrow()
	{
		bool showPrev = false;
		bool showNext = false;
		if(this.mEnable)
		{
			if(this.mGrid == null)
			{
				this.mGrid = this.mDragPanel.GetComponentInChildren<UIGrid>();
			}
			if(this.mGrid != null)
			{
				// A nonzero vertical drag scale makes the panel count as vertical; otherwise it is
				// read as horizontal, using clip width, cell width and the negated x movement.
				bool vertical = this.mDragPanel.scale.y != 0;
				Vector4 clip = this.mDragPanel.panel.clipRange;
				float viewSize = vertical ? clip.w : clip.z;
				float cellSize = vertical ? this.mGrid.cellHeight : this.mGrid.cellWidth;
				float offset = vertical ? this.mDragPanel.moved.y : -this.mDragPanel.moved.x;

				//内容的长度：最远一格的位置加上一格的大小。
				float contentSize = 0;
				Transform gridTrans = this.mGrid.transform;
				for(int i = 0; i < gridTrans.childCount; i ++)
				{
					Transform child = gridTrans.GetChild(i);
					if(!child.gameObject.activeSelf)
					{
						continue;
					}
					float pos = vertical ? -child.localPosition.y : child.localPosition.x;
					if(pos + cellSize > contentSize)
					{
						contentSize = pos + cellSize;
					}
				}

				// Example: a view of 300 and cells of 100 at 0 to 400 give a content length of
				// 500; an offset of 0 shows only the next arrow, and 200 shows only the previous
				// one.
				showPrev = offset > 0;
				showNext = offset + viewSize < contentSize;
			}
		}

		if(this.mArrow_Prev.activeSelf != showPrev)
		{
			this.mArrow_Prev.SetActive(showPrev);
		}
		if(this.mArrow_Next.activeSelf != showNext)
		{
			this.mArrow_Next.SetActive(showNext);
		}
	}
}
