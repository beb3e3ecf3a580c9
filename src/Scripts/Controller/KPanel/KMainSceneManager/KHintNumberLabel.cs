/*
 * Badge that keeps a count in mNumber and shows or hides itself from it. With setActive true, a
 * positive count shows the badge, with "!" or the number itself when mForceToNumber is set, and
 * zero hides it. With setActive false the badge is always shown and the number is written. Each
 * path, and SetString, ends by turning off mLabel's object, so the text is set but not displayed.
 */
using UnityEngine;

public class KHintNumberLabel : MonoBehaviour
{
	public const bool CLOSE_LABEL = true;
	
	public UILabel mLabel;
	public UISprite mBackgroundSpr;
	public int mNumber = 0;
	public bool mForceToNumber = false;

	public void SetNumber ( int num )
	{
		SetNumber ( num, true );
	}
	
	public void SetNumber ( int num, bool setActive )
	{
		mNumber = num;
		UpdateNum ( setActive );
	}
	
	public void ReduceNumber ( int num )
	{
		ReduceNumber ( num , true );
	}
	
	public void ReduceNumber ( int num , bool setActive )
	{
		// The count stops at zero: 3 reduced by 5 gives 0.
		mNumber -= num;
		if ( mNumber < 0 )
		{
			mNumber = 0;
		}	
		UpdateNum ( setActive );
	}
	
	public void SetString ( string str )
	{
		gameObject.SetActive ( true );
		mLabel.text = str;
		mLabel.gameObject.SetActive ( false );
	}
	
	void UpdateNum ( bool setActive )
    {
		if ( setActive )
		{
			if (mNumber > 0)
			{
				
				if ( !mForceToNumber )
				{
					mLabel.text = "!";
				}
				else
				{
					mLabel.text = "" + mNumber;
				}
				
				gameObject.SetActive ( true );
			}
			else
			{
				mLabel.text = string.Empty;
				gameObject.SetActive ( false );
			}
		}
		else
		{
			mLabel.text = "" + mNumber;
			gameObject.SetActive ( true );
		}
		
		mLabel.gameObject.SetActive ( false );

	}
}
