using UnityEngine;

/// <summary>
/// A baccarat hand's score as shown on the table.
/// </summary>
public class BaccaratScoreNumber : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_text;

	public int currentNumber { get; private set; }

	public void ShowNumber(int number)
	{
		currentNumber = number;
		m_text.text = number.ToString();
	}
}
