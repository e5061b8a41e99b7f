using UnityEngine;

/// <summary>
/// The end-turn gesture: press the end-turn widget, drag it far enough and release to end the turn.
/// </summary>
public class EndTurnDrag : MonoBehaviour
{
	public static EndTurnDrag instance;

	/// <summary>While held, the game view ignores its menu taps.</summary>
	public bool mPressed;

	const float kEndTurnDistance = 150f;
	Vector2 mDrag;

	void Awake()
	{
		instance = this;
	}

	void OnPress(bool pressed)
	{
		mPressed = pressed;
		if (pressed)
			mDrag = Vector2.zero;
		else if (mDrag.magnitude >= kEndTurnDistance && UCivGameUI.instance.AllowUserTouch())
			UCivGame.instance.RequestEndTurn();
	}

	void OnDrag(Vector2 delta)
	{
		mDrag += delta;
	}
}
