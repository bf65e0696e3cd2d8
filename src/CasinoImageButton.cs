using UnityEngine;

/// <summary>
/// An NGUI button whose image goes down while it is pressed; listeners hear each change.
/// </summary>
public class CasinoImageButton : MonoBehaviour
{
	public enum State
	{
		Off,
		On,
	}

	public delegate void OnStateChanged(CasinoImageButton imageButton);

	public OnStateChanged onStateChanged;

	private State m_state = State.Off;

	public State state { get { return m_state; } }

	/// <summary>
	/// NGUI sends OnPress when the button is pressed and released.
	/// </summary>
	void OnPress(bool isPressed)
	{
		SetState(isPressed ? State.On : State.Off);
	}

	public void SetState(State state)
	{
		if (m_state == state)
		{
			return;
		}
		m_state = state;
		if (onStateChanged != null)
		{
			onStateChanged(this);
		}
	}
}
