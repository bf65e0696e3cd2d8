/*
 * Abstract player character base whose Move does nothing unless a subclass overrides it.
 */
using UnityEngine;
/// <summary>
/// プレイヤー
/// </summary>
public abstract class PlayerView : CharaViewAbstract
{
	protected PlayerView()
	{
	}
	
	public virtual void Move (Vector3 motion, VirtualStick virtualStick){
		
	}
}
