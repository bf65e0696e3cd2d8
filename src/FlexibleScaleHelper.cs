/*
 * On Awake, enlarges the object's local scale uniformly by a fixed factor, only when Aspect
 * reports the iPad kind.
 */
using UnityEngine;

public class FlexibleScaleHelper : MonoBehaviour {
	void Awake() {
		RefreshScaleSize();
	}

	void RefreshScaleSize() {
		if (Aspect.screenAspect != Aspect.Kind.IPAD) { return; }

		float rate = 1.15625f;
		transform.localScale = new Vector3(transform.localScale.x * rate, transform.localScale.y * rate, transform.localScale.z * rate);
	}
}
