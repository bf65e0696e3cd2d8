/*
 * Lifts an object named "CasinoPlayerView" to 0.35 above a stored height while it is inside this
 * trigger, and puts it back at that height when it leaves.
 */
using UnityEngine;


public class VipRoomWarpPlayerPosY : MonoBehaviour
{
	float m_posY;
	public bool m_warpEnable = true;
	
	/// <summary>
	/// Until Init is called, m_posY is 0.
	/// </summary>
	public void Init(float posY) {
		m_posY = posY;
	}

	void OnTriggerEnter(Collider collider)
	{

		if (collider.name == "CasinoPlayerView" && m_warpEnable) {
			collider.gameObject.transform.localPosition = new Vector3 (collider.gameObject.transform.localPosition.x, m_posY + 0.35f, collider.gameObject.transform.localPosition.z);
		}
	}	

	void OnTriggerExit(Collider collider)
	{

		if (collider.name == "CasinoPlayerView" && m_warpEnable) {
			collider.gameObject.transform.localPosition = new Vector3 (collider.gameObject.transform.localPosition.x, m_posY, collider.gameObject.transform.localPosition.z);
		}
	}	
}
