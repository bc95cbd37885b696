using UnityEngine;

/// <summary>
/// Holds only empty Unity callbacks.
/// </summary>
public class MoveMenu : MonoBehaviour {

	// Use this for initialization
	void Awake (){
	
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		 
	}
}
