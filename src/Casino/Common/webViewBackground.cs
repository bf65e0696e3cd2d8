using UnityEngine;
using Casino.Common;

namespace Casino.Common
{
	/// <summary>
	/// webViewBackground class
	/// </summary>
	public class webViewBackground : EventListener
	{
    /// <summary>
    /// タッチ開始
    /// </summary>
    /// <param name="mPos">マウス座標</param>
    public override void OnTouchStart(EventDispatcher.MousePosition mPos)
    {
    }

    /// <summary>
    /// タッチ移動
    /// </summary>
    /// <param name="mPos">マウス座標</param>
    public override void OnTouchMove(EventDispatcher.MousePosition mPos)
    {
    }

    /// <summary>
    /// タッチ終了
    /// </summary>
    /// <param name="mPos">Mouse position.</param>
    public override void OnTouchEnd(EventDispatcher.MousePosition mPos)
    {
    }

    /// <summary>
    /// タッチ検査
    /// </summary>
    /// <param name="mPos">Mouse position.</param>
    public override void OnTouch(EventDispatcher.MousePosition mPos)
    {
    }
	}
}
