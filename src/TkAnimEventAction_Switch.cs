using UnityEngine;

/// <summary>
/// No behaviour in either callback.
/// </summary>
public class TkAnimEventAction_Switch : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
