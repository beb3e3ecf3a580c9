/*
 * Stores one help entry and shows only its title. The body stays in mContent for other code to
 * read.
 */
using UnityEngine;

public class KHelpContent : MonoBehaviour
{

	public UILabel mLabel_Title;

	public string mContent;
	string mTitle;

	public void Init ( string title, string content )
	{
		mTitle = title;
		mContent = content;
		mLabel_Title.text = title;
	}
}
