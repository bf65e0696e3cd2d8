/*
 * Creates a diver that swims back and forth along local x about a centre point, facing the way it
 * moves, and passes taps on to its model's animator.
 */
using UnityEngine;

/// <summary>
/// 海を泳ぐダイバー
/// </summary>
public class DiverCharaView : MonoBehaviour
{
	private CharaModelView m_charaModelView;
	private float m_speed;
	private float m_halfMoveRange;
	private Vector3 m_center;

	/// <summary>
	/// ダイバーを作って、中心から左右に半幅まで泳がせる
	/// </summary>
	public static void Instantiate(ref DiverCharaView diverView, int id, Transform parent, Vector3 pos, float scale, float moveRange, float speed)
	{
		// Any view the caller passed in is dropped from the reference before a new one is loaded
		// into it.
		diverView = null;
		Util.GetResourceObject<DiverCharaView>(ref diverView, "Prefabs/View/Character/DiverCharaView", parent, pos);
		diverView.name = "Diver" + id;
		// The spawn position becomes the centre that Update compares with localPosition.
		diverView.m_center = pos;
		diverView.m_speed = speed;
		// A range of 10 gives 5 on either side.
		diverView.m_halfMoveRange = moveRange * 0.5f;
		diverView.RefreshRotation();

		Util.GetResourceObject<CharaModelView>(ref diverView.m_charaModelView, "Prefabs/CharaModels/DiverCharaModel", diverView.transform, Vector3.zero);
		diverView.m_charaModelView.transform.localScale = Vector3.one * scale;
		diverView.m_charaModelView.InitAsync(id, (CharaModelView instantiatedObj) =>
		{
			// The animator is set only once the model has loaded.
			instantiatedObj.SetAnimator<DiverCharaAnimator>();
		},
			CharaModelView.ShaderKind.Albedo,
			-1,
			PosType.TAIL,
			false);
	}

	void RefreshRotation()
	{
		// Positive speed faces 0 degrees, and zero or negative speed faces 180.
		transform.localRotation = Quaternion.Euler(new Vector3(0, m_speed > 0 ? 0 : 180, 0));
	}

	public void TapAction()
	{
		DiverCharaAnimator animator = m_charaModelView.GetAnimator<DiverCharaAnimator>();
		if (animator != null)
		{
			animator.TapAction();
		}
	}

	void Update()
	{
		Vector3 pos = transform.localPosition;
		pos.x += Time.deltaTime * m_speed;
		// With centre x 0, half range 5 and speed 2, a step that reaches x 5.03 is clamped to 5,
		// speed becomes -2 and the diver turns round.
		if (Mathf.Abs(pos.x - m_center.x) >= m_halfMoveRange)
		{
			m_speed *= -1f;
			pos.x = Mathf.Clamp(pos.x, m_center.x - m_halfMoveRange, m_center.x + m_halfMoveRange);
			RefreshRotation();
		}
		transform.localPosition = pos;
	}
}
