/*
 * Shows the given text on its assigned exSpriteFont label.
 */
using UnityEngine;

public class GamePlayer : MonoBehaviour {

	[SerializeField] private exSpriteFont  m_text;
	
	public void Init(string text)
	{
		m_text.text = text;
	}

}
