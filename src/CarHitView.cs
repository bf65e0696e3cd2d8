/*
 * Passes trigger contacts between two CarHitView colliders on to their CarView owners. Entering or
 * staying starts a wait on the other car's view, and leaving ends it. Nothing happens when this
 * view is null or its m_charaEvent is set.
 */
using UnityEngine;

public class CarHitView : MonoBehaviour {
	public CarView view;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
		
	void LateUpdate(){
	}
	
	void OnTriggerEnter(Collider other){
		CarHitView hitViewdata = other.gameObject.GetComponent<CarHitView>();
		if((hitViewdata != null) 
		   && (view != null)
		   && !view.m_charaEvent
		){
			view.StartWait(hitViewdata.view);
		}
	}
	
	/// <summary>
	/// Stay fires each physics step while the triggers overlap, so StartWait is called again and
	/// again, not just once.
	/// </summary>
	void OnTriggerStay(Collider other){
		CarHitView hitViewdata = other.gameObject.GetComponent<CarHitView>();
		if((hitViewdata != null) 
		   && (view != null)
		   && !view.m_charaEvent
		){
			view.StartWait(hitViewdata.view);
		}
	}

	void OnTriggerExit(Collider other){
		CarHitView hitViewdata = other.gameObject.GetComponent<CarHitView>();
		if((hitViewdata != null) 
		   && (view != null)
		   && !view.m_charaEvent
		){
			view.EndWait();
		}
	}
}
