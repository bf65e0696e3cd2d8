/*
 * Plays a random dice sound when another collider enters this object's trigger, filtering by the
 * entering collider's name and type; the other collision and trigger callbacks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiceCollider : MonoBehaviour
{
	private const string GLASS  = "daisho_dragon_chassis:pSphere1";
	private const string BOTTOM = "daisho_dragon_chassis:pCylinder6";

    static Dictionary<string,int> bse = null;

	int m_soundWeight = 30;

	void OnCollisionEnter(Collision collision)
	{
	}
	void OnCollisionExit(Collision collision)
	{
	}
	void OnCollisionStay(Collision collision)
	{
	}

	void OnTriggerEnter(Collider collider)
	{
		int soundNo = 0;
		switch (collider.name)
		{
		// Entries named BOTTOM always play unless they are box colliders.
		case BOTTOM:
			if (collider is BoxCollider) return;
			break;
		default:
			if (collider is SphereCollider) return;
			// Integer Random.Range excludes the max, so threshold is 0 to 99 and, with weight 30,
			// sound plays about 31 times in 100.
			int threshold = Random.Range(0, 100);
			if (m_soundWeight < threshold) return;
			break;
		}
		// Yields 198 or 199, never 200.
		soundNo = Random.Range(198, 200);

		//効果音登録
		Singleton<SoundManager>.I.PlaySound(soundNo, false, false);
	}
	void OnTriggerExit(Collider collider)
	{
	}
	void OnTriggerStay(Collider collider)
	{
	}
}
