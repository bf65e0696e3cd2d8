/*
 * Throws the object along a bouncing arc to the current target: iTween runs a value from 0 to 1
 * over a fixed 1.5 seconds, and the coroutine waits that long so it ends with the motion.
 */
using UnityEngine;
using System.Collections;

public class ParabolicThrowable : Throwable
{
	private Transform _cachedTransform;
	public float Speed			= 10f;
	public float Height			= 1f;
	public int BounceCount		= 1;
	public float Bounciness		= 0.5f;
	public bool isValid			= true;

	private void Awake()
	{
		_cachedTransform = this.transform;
	}

	protected override IEnumerator ThrowAtImpl()
	{
		var startPos	= _cachedTransform.position;
		var distance	= Vector3Utils.ProjectOnPlane(CurrentTarget - startPos, Vector3.up).magnitude;
		
		var time		= 1.5f;

		var args		= new Hashtable();
		args["from"]	= 0f;
		args["to"]		= 1f;
		args["time"]	= time;
		args["onupdate"]= (System.Action<float>)((t) => {
			if (isValid)
			{
				// The curve is rebuilt on every update from CurrentTarget, so a target that moves
				// mid-flight is followed.
				_cachedTransform.position = new BounceCurve(startPos, CurrentTarget, Height, BounceCount, Bounciness).Evaluate(t);
			}
		});
		
		iTween.ValueTo(gameObject, args);
		
		yield return new WaitForSeconds(time);
	}
}
