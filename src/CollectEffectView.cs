/*
 * Plays a coin-collect effect: a hit sound at once, then a series of coin effects spawned at the
 * collect point and thrown toward a goal transform. A coroutine creates the coins one per frame.
 * It also keeps them in a list so that disabling this object destroys every coin still alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectEffectView : MonoBehaviour
{
	#region Inspecter

	// エフェクトの親。
	[SerializeField]
	private Transform m_effectParent;
	// ゴール地点。
	[SerializeField]
	private Transform m_goalPos;
	// コインのアニメーション。
	[SerializeField]
	private Animation m_coinAnimation;

	[SerializeField]
	private DropItemEffect m_dropCoinEffect;
	#endregion Inspector

	#region private

	// メインカメラ。
	private Camera m_camera;

	// コインをぶつける音。
	SoundView m_resDropObjSoundView;
	#endregion

	private List<DropItemEffect> m_dropItemEffects = new List<DropItemEffect>();

	#region Public Method
	void Awake()
	{
		// コインをぶつける音を取得。
		Util.GetResource(ref m_resDropObjSoundView, "Prefabs/Effect/Collect/DropCoinSound");
		// Replaces any inspector-assigned coin effect with the loaded prefab.
		Util.GetResource(ref m_dropCoinEffect, "Prefabs/Effect/Collect/DropCoin3D");
	}

	/// <summary>
	/// カメラを設定します。
	/// </summary>
	public void SetCamera(Camera camera)
	{
		m_camera = camera;
	}

	/// <summary>
	/// コインの獲得演出の開始。
	/// </summary>
	public void CollectCoin(int money, Vector3 collectPos, Camera camera, int effectCount, bool useSoundHelper=false)
	{
		// Zero or negative money still shows one coin.
		if (money <= 0) {
			effectCount = 1;
		}
		// コインをぶつける音を鳴らす。
		if (useSoundHelper) {
			SoundView drop_obj = (SoundView)GameObject.Instantiate(m_resDropObjSoundView);
			drop_obj.transform.position = collectPos;
			drop_obj.transform.parent = m_effectParent;
			drop_obj.PlaySound(7);
			GameObject.Destroy(drop_obj.gameObject, 2f);
		}
		else {
			Singleton<SoundManager>.I.PlaySound(7);
		}

		// A coroutine cannot start on an inactive object, so an inactive view plays only the
		// sound.
		if (gameObject.activeInHierarchy)
			StartCoroutine(DropEffect(effectCount, collectPos, camera));
	}

	#endregion Public Method

	#region private

	/// <summary>
	/// Example: effectCount 3 spawns three coins across three frames, and each coin is thrown after
	/// the end-of-frame wait that follows its setup. Only the first coin gets a sound name.
	/// </summary>
	private IEnumerator DropEffect(int effectCount, Vector3 collectPos, Camera camera)
	{
		for (int coinCount = 0; coinCount < effectCount; ++coinCount)
		{
			// エフェクト作成。
			DropItemEffect effect = (DropItemEffect)GameObject.Instantiate(m_dropCoinEffect);
			m_dropItemEffects.Add(effect);

			// 座標などの設定。
			effect.transform.position = collectPos;
			effect.transform.parent = m_effectParent;
			effect.transform.localScale = Vector3.one;

			effect.SetWorldCamera(camera);
			effect.SetGoalPos(m_goalPos);
			// コインを弾くアニメーション。
			if (m_coinAnimation != null)
			{
				effect.SetAnimation(m_coinAnimation);
			}

			if (coinCount == 0)
			{
				effect.soundName = "8";
			}
			// 演出終了後
			effect.SetEndCallback((int val) =>
			{
			}, 0);
			
			yield return new WaitForEndOfFrame();
			effect.ThrowTo();
		}

	}

	void OnDisable()
	{
		// Entries that were already destroyed compare equal to null in Unity and are skipped.
		foreach (DropItemEffect effect in m_dropItemEffects)
		{
			if (effect != null)
			{
				GameObject.Destroy(effect.gameObject);
			}

		}

		m_dropItemEffects.Clear();
	}
	#endregion private
}
