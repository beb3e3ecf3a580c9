using UnityEngine;

public class SkillSelectHero : MonoBehaviour {

	public GameObject openButton;
	public GameObject heroButtons;
	// Use this for initialization
	void Start () {
	}

	void Awake(){
		// Assignment replaces any onClick handler already set on openButton.
		UIEventListener.Get (openButton).onClick = OpenOnClick;
	}

	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// One-way: nothing here shows openButton again.
	/// </summary>
	private void OpenOnClick(GameObject sender){
		openButton.SetActive (false);
		heroButtons.SetActive (true);
	}


}
