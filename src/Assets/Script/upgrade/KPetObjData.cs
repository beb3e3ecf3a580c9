/*
 * Loads a pet's model prefab by id and creates its scene instance; LoadRes must run before
 * Instance. Pet 7, for example, loads "Prefabs/SM_Pet/SM_Pet_7". The instance starts inactive,
 * with its transform and BoneAnimation cached, and Release destroys it.
 */
using UnityEngine;

public class SKPetObjData
{
	public int pet_id;
	public Object animRes;
	public GameObject animGObj;
	public Transform transform;
	public SmoothMoves.BoneAnimation boneAnim;

	public SKPetObjData (int pet_id)
	{
		this.pet_id = pet_id;
	}
	
	public void Instance () {
		animGObj = (GameObject)Object.Instantiate( animRes );
		animGObj.SetActive(false);

		transform = animGObj.transform;
		boneAnim = animGObj.GetComponent<SmoothMoves.BoneAnimation>();

	}
	
	public void LoadRes () {
		string fileName = "SM_Pet";
		string subname = fileName + "_" + pet_id;
		string path = "Prefabs/" + fileName + "/" + subname;
		
		animRes = Resources.Load( path );
	}
	
	public void Release () {
		boneAnim = null;
		GameObject.Destroy(animGObj);
		animGObj = null;
		animRes = null;
	}
}
