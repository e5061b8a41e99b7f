using UnityEngine;


public class TkAnimEventHelper : MonoBehaviour 
{
	public TkAnimEvent [] events;

	///<summary>
	///This delegate will be executed before all TkActionOnTkSwitchState linked to this event.
	///</summary>
	public TkSwitch.SolveDelegate onSwitch;

	///<summary>
	///Special switch to control if animation events need to be executed.
	///When TkAnimEventWindow previewing some TkAnimEvent this will prevent other TkAnimEvent executed.
	///</summary>
	[System.NonSerialized] public bool previewInTkAnimEventWindow = false;

	void Awake()
	{
	}
	
	// AnimationEvents call OnTkAnimEvent(X) with corresponding event IDs.
	public void OnTkAnimEvent (int eventId)
	{
		if (!enabled) return;
		if (null == events) return;
		if (eventId < 0 || eventId >= events.Length) return;
		TkAnimEvent animEvent = events[eventId];
		if (null == animEvent) return;
		TriggerEvent(animEvent, false);
	}

	public void TriggerEvent(TkAnimEvent ae, bool fromTkAnimEventWindow)
	{
		if (!enabled) return;

		// Preview conditions
		if (this.previewInTkAnimEventWindow != fromTkAnimEventWindow)
		{
			return;
		}

		TkAnimEventAction.CreateFromPrefab(ae.actionPath, this, ae, fromTkAnimEventWindow);
	}
}
