/*
 * Trigger handler on the putter ball. Entering a collider whose name contains "green_bottom" calls
 * CupIn. While the ball stays in zones named with "_50", "_30" or "_10", it reports that score,
 * checked in that order.
 */
using UnityEngine;

public class PutterGolfBallHit : MonoBehaviour
{
	public OnlinePutterGolfController m_ctl;

	void Start()
	{

	}

	void Update()
	{

	}

	void OnTriggerEnter(Collider other)
	{
		if (other.name.IndexOf("green_bottom") >= 0)
		{
			m_ctl.CupIn();
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.name.LastIndexOf("_50") >= 0)
		{
			m_ctl.SetPoint(50);
		}
		else if (other.name.LastIndexOf("_30") >= 0)
		{
			m_ctl.SetPoint(30);
		}
		else if (other.name.LastIndexOf("_10") >= 0)
		{
			m_ctl.SetPoint(10);
		}
	}
}
