/*
 * Spawns a fish prefab under a new holder placed at the requested position, then swims it back and
 * forth along its local X axis. It turns around and faces the other way whenever it reaches either
 * end of its range.
 */
using UnityEngine;

public class FishView : MonoBehaviour {
	/// <summary>
	/// 魚の種類. プレハブ Fish_{id}Prefab のid
	/// </summary>
	public enum FISH_TYPE {
		AJI = 1,
		TAI,
	}

	[SerializeField]
	float m_speed;
	[SerializeField]
	float m_moveRange = 50.0f;
	float m_halfMoveRange = 50.0f;
	
	public static void InstantiateFish( ref FishView fishView, int fishId, Transform parent, Vector3 localPos, float localScale, float moveRange, float moveSpeed){
		GameObject go = null;

		GameObject holder = new GameObject();
		holder.transform.parent = parent;
		holder.transform.localPosition = localPos;
		holder.transform.localScale = Vector3.one;
		holder.name = "fish";

		Util.GetResourceGameObject( ref go, "Prefabs/View/Resort/Fish/Fish_" + fishId + "Prefab", holder.transform, Vector3.zero);
		fishView = go.gameObject.AddComponent<FishView>();
		fishView.transform.localScale = new Vector3(localScale, localScale, localScale);
		fishView.m_moveRange = moveRange;
		// Motion is measured from the holder, so moveRange 40 keeps the fish between x = -20 and
		// 20 around localPos.
		fishView.m_halfMoveRange = 0.5f * moveRange;
		fishView.m_speed = moveSpeed;

		fishView.RefreshRotation();

		Animator[] animators = go.gameObject.GetComponentsInChildren<Animator>(true);
		if (animators.Length > 0) {
			// Only the first animator gets a random speed between 0.9 and 1.0, which keeps
			// neighbouring fish out of step.
			animators[0].speed = Random.Range (0.9f,1.0f);
		}
	}
	
	public void RefreshRotation(){
        if (m_speed > 0.0f) {
			transform.localRotation = Quaternion.Euler(Vector3.zero);
		} else {
			transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
		}
	}
	
	void Update(){
		Vector3 lp = transform.localPosition;
		lp.x += Time.deltaTime * m_speed;
		// Past an edge the speed flips sign and x is clamped back; for example, with half range
		// 20, x = 20.5 becomes 20 and the fish turns 180°.
		if (Mathf.Abs(lp.x) >= m_halfMoveRange) {
			m_speed *= -1.0f;
			lp.x = Mathf.Min(Mathf.Max (-m_halfMoveRange,lp.x),m_halfMoveRange);
			RefreshRotation();
		}
		transform.localPosition = lp;
	}
}
