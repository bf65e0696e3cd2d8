using UnityEngine;

/// <summary>
/// リゾートの置物. カメラから遠いと動きを止める
/// </summary>
public class ResortArticle : MonoBehaviour
{
	protected virtual void Update()
	{
	}
}
