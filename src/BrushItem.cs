using UnityEngine;

/// <summary>
/// Component with no behaviour, so attaching it changes nothing at runtime.
/// </summary>
public class BrushItem : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
