/*
 * Init resets the stored level; SetLevel stores the level and hides the egg for any level above 0,
 * ignoring init.
 */
using UnityEngine;

/// <summary>
/// ウミネコの卵. レベル0の間だけ見える
/// </summary>
public class UminekoEggView : MonoBehaviour
{
	int m_level;

	public void Init()
	{
		m_level = 0;
	}

	public void SetLevel(int level, bool init)
	{
		m_level = level;
		gameObject.SetActive(m_level <= 0);
	}
}
