/*
 * Label component that stores a visitor result state and shows its localized text, found by a key
 * built from the enum name.
 */
using UnityEngine;

/// <summary>
/// 来場者のステータスの結果表示
/// </summary>
public class ResortCharaStatusItemView : MonoBehaviour
{
	public enum State
	{
		GOOD,
		GREAT,
		BAD,
		SAME_BAD,
		SHARK_BAD,
	}

	[SerializeField] UILabel m_stateLabel = null;

	State m_state;

	public State state { get { return m_state; } }

	public void SetState(State state)
	{
		m_state = state;
		// The key is the prefix plus the enum name: SAME_BAD looks up RESORT_CHARA_STATE_SAME_BAD.
		m_stateLabel.text = Util.GetString("RESORT_CHARA_STATE_" + state.ToString());
	}
}
