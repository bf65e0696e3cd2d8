/*
 * Abstract view for a Trump that faces front or back through a Y rotation of 0 or 180 degrees;
 * subclasses supply SetTrump. It wraps iTween moves, rotations and scale pulses on its own
 * GameObject and plays sounds with them. Once marked destroyed, it starts no new tweens. Delayed
 * actions run through coroutines, which only start while the GameObject itself is active.
 */
using UnityEngine;
using System.Collections;

public abstract class TrumpViewBase : MonoBehaviour {

	public enum Side
	{
	    Front,
        Back,
	}
    [SerializeField]
    protected Side m_Side;
    [SerializeField]
    protected Trump m_Trump;
	public Trump Trump{ get{ return m_Trump;} }
    public Side CurrentSide { get { return m_Side; } }

	private bool m_destroyed=false;

	public abstract void SetTrump(Trump trump);
	
	public void SetSide(Side side)
	{
	    m_Side = side;

		switch(m_Side)
		{
		case Side.Front:
			// Sets the angle at once, unlike Turn, which tweens it.
			transform.eulerAngles=Vector3.zero;
			break;
		case Side.Back:
			transform.eulerAngles=Vector3.up*180;
			break;
		}
	}
	
	public void SetDestroyed(bool destroyed)
	{
		this.m_destroyed=destroyed;
	}
	
	public void StopTweeen()
	{
		iTween.Stop(this.gameObject);
	}

	#region DECK
	public void iTweenValueTo( 
		       Vector3 toPos
	         , Quaternion toRot
			 , float time
			 , float delay=0
			 , System.Action onComplete=null)
	{
		if(m_destroyed)return;
		var trans=transform;
		// The start pose is captured at call time, so a new call during a running tween blends
		// from the current pose.
		var startPos=trans.localPosition;
		var startRot=trans.localRotation;

		System.Action<float> onUpdate=(value)=>
			{
				trans.localPosition=Vector3.Lerp(startPos,toPos,value);
				trans.localRotation=Quaternion.Slerp(startRot,toRot,value);
			};
		
		System.Action onCompleteInner=()=>
			{
				if(null!=onComplete)
				{
					onComplete();
				}
			};
		
		// A 0-to-1 value is tweened and the closure turns it into position and rotation, so both
		// follow the same easing.
		iTween.ValueTo(this.gameObject,iTween.Hash(new object[]{
			"from",0f,
			"to",1f,
			"time",time,
			"delay",delay,
			"easetype",iTween.EaseType.easeOutQuart,
			"onupdate",onUpdate,
			"oncomplete",onCompleteInner
		}));

		//致命的な時間になり、タイムラインのアニメーションとの競合が確認されているので、0.3秒ほど音を遅らせます。
		this.SetTimeOut( () => {
			Singleton<SoundManager>.I.PlaySound(35, false, false, 1);
		}, 0.3f );
	}
	public void iTweenMoveTo(Vector3 toPos, float time, float delay = 0)
	{
		if(m_destroyed)return;
		iTween.MoveTo(this.gameObject, iTween.Hash(new object[]{
			"position",toPos,
			"time",time,
			"delay",delay,
			"islocal",true,
			"easetype",iTween.EaseType.easeInOutQuart
		}));
		
		//致命的な時間になり、タイムラインのアニメーションとの競合が確認されているので、0.3秒ほど音を遅らせます。
		this.SetTimeOut( () => {
			Singleton<SoundManager>.I.PlaySound(35, false, false, 1);
		}, 0.3f );
	}

	public static Quaternion RotSideBack
	{
		get
		{
			return Quaternion.Euler(Vector3.up*180);
		}
	}
	#endregion DECK
	public void Turn(Side side, float delay=0)
	{
		if(m_destroyed)return;
		m_Side=side;

		//デフォルトのUpVectorで計算
		var toRot=Vector3.zero;
		switch(side)
		{
		case Side.Front:
			toRot=Vector3.zero;
			break;
		case Side.Back:
			toRot=Vector3.up*180;
			break;
		}
		// The rotation takes a fixed 0.5 seconds; only its start can be delayed.
		iTween.RotateTo(this.gameObject,iTween.Hash(new object[]{
			"rotation",toRot,
			"time",0.5f,
			"delay",delay,
			"easetype",iTween.EaseType.easeInOutQuart,
		}));
		Singleton<SoundManager>.I.PlaySound(36, false, false, 1);
	}
	public void iTweenScalePingPong(float scale,float time,System.Action<TrumpViewBase>onComplete=null)
	{
		if(m_destroyed)return;
		var trans=transform;
		var startScale=trans.localScale;
		var endscale=trans.localScale*scale;

		System.Action<float> onUpdate=(value)=>
			{
				trans.localScale=Vector3.Lerp(startScale,endscale,value);
			};

		System.Action onCompleteInner=()=>
			{
				if(null!=onComplete)
				{
					onComplete(this);
				}
			};
	
		// Two half-length tweens run, the second delayed by the first one's length. With scale 1.2
		// and time 1, the object grows to 1.2 times its size in 0.5 seconds and returns over the
		// next 0.5, and onComplete runs only at the end.
		float inTime=time/2;
		iTween.ValueTo(this.gameObject,iTween.Hash(new object[]{
			"from",0f,
			"to",1f,
			"time",inTime,
			"easetype",iTween.EaseType.easeInQuad,
			"onupdate",onUpdate,
		}));

		iTween.ValueTo(this.gameObject,iTween.Hash(new object[]{
			"from",1f,
			"to",0f,
			"time",inTime,
			"delay",inTime,
			"easetype",iTween.EaseType.easeOutQuad,
			"onupdate",onUpdate,
			"oncomplete",onCompleteInner, 
		}));
	}
	public void SetActive(bool active, float delay=0.0f)
	{
		// A zero or negative delay applies at once. With a delay, an object that is already
		// inactive stays as it is, because SetTimeOut returns early.
		if(delay>0)
		{
			SetTimeOut(()=>{this.gameObject.SetActive(active);}, delay);
		}
		else
		{
			this.gameObject.SetActive(active);
		}

	}
    private void SetTimeOut( System.Action func, float sec ) {

		// Coroutines cannot start on an inactive GameObject, so the action is dropped instead.
		if(!this.gameObject.activeSelf)return;
		StartCoroutine(SetTimeOutCoroutine(func, sec));
	}
	
	private IEnumerator SetTimeOutCoroutine( System.Action func, float sec ) {
		yield return new WaitForSeconds(sec);
		func();
	}
}
