/*
 * Builds a jet ski view under charaTrans and hands it back through the ref argument. It then loads
 * a character model into it and starts that model loading asynchronously.
 */
using UnityEngine;

/// <summary>
/// ジェットスキーに乗るキャラ
/// </summary>
public class JetSkiCharaView : MonoBehaviour
{
	private CharaModelView m_charaModelView;

	/// <summary>
	/// charaTransの位置にキャラを乗せる
	/// </summary>
	public static void Instantiate(ref GameObject jetSkiViewObj, int id, Transform parent, Transform charaTrans)
	{
		jetSkiViewObj = null;
		// Local scale and rotation are reset after loading, so the view takes charaTrans's pose as
		// it is.
		Util.GetResourceGameObject(ref jetSkiViewObj, "Prefabs/View/Character/JetSkiCharaView", charaTrans, Vector3.zero);
		JetSkiCharaView jetSkiView = jetSkiViewObj.GetComponent<JetSkiCharaView>();
		jetSkiView.transform.localScale = Vector3.one;
		jetSkiView.transform.localEulerAngles = Vector3.zero;

		Util.GetResourceObject<CharaModelView>(ref jetSkiView.m_charaModelView, "Prefabs/CharaModels/JetSkiCharaModel", jetSkiView.transform, Vector3.zero);
		jetSkiView.m_charaModelView.transform.localEulerAngles = Vector3.zero;

		var resortList = Util.GetResortCharaList();
		// Random.Range with ints excludes its upper bound, so the index lies from 0 to Count minus
		// 1. The entry must parse as an int, and an empty list falls back to a fixed id.
		int charaId = resortList.Count > 0 ? int.Parse(resortList[Random.Range(0, resortList.Count)]) : 1010101;
		jetSkiView.m_charaModelView.InitAsync(charaId, (CharaModelView instantiatedObj) =>
		{
			// Runs once the model has loaded, so the jet ski animator is set on a model that
			// exists.
			instantiatedObj.SetAnimator<JetSkiCharaAnimator>();
		},
			CharaModelView.ShaderKind.Albedo,
			-1,
			PosType.TAIL,
			false);
	}
}
