/*
 * Displays one chat balloon. Init looks up a chat entry by id, puts its text in the TextMesh,
 * instantiates the balloon prefab chosen by the entry's balloon type, and records the balloon
 * sprite's size. DestroyChat runs as a coroutine that fades the balloon out and destroys it about
 * two seconds later, while DestroyChatEarly destroys it at once. m_destroyFlag stops the two from
 * destroying it twice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnlineChat : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_textMesh;

	[Serializable]
	private class OnlineChatPrefab
	{
		public FukidashiType fukidashiType = FukidashiType.NORMAL;

		public string prefabName = string.Empty;
	}

	[SerializeField]
	private List<OnlineChatPrefab> m_prefabList;

	public enum Category
	{
		NONE = 0,

		GREETING = 1,   // 挨拶
		HAPPY = 2,      // 勝者の発言
		JEERING = 3,    // 敗者の発言
		SAD = 4,        // 落ち込んでいるときの発言
		LOG = 5,        // ログ表示
		ANGRY = 6,      // その他怒る時の発言
		ROULETTE = 11,   // ルーレットでの発言
		DRAWPOKER = 12,   // ドローポーカーでの発言
		BACCARAT = 14,   // バカラでの発言
		REVERSI = 15,   // リバーシの発言
		PUTTERGOLF = 16,   // パターゴルフでの発言
		BLACKJACK = 17,   // ブラックジャックでの発言
		TEXASHOLDEM = 18,   // Texasholdemでの発言
		DAIFUGO = 20,   // 大富豪での発言
		SICBO = 21,   // Sicboでの発言
	}

	public enum FukidashiType
	{
		NORMAL = 1,
		HAPPY = 2,
		MOYA = 3,
		KAKU = 4,
		BOMB = 5
	}

	private bool m_destroyFlag;

	public Vector3 Size
	{
		get;
		private set;
	}

	/// <summary>
	/// チャット文言の初期化
	/// </summary>
	/// <param name="id">表示するチャット文字列のID</param>
	public void Init(int id)
	{
		OnlineChatParamList.OnlineChatParam param = Util.GetOnlineChatParam(id);
		m_textMesh.text = param.text;
		var commentGo = GetCommentGo(param);
		commentGo.transform.Initialize(transform);

		var sprite = commentGo.GetComponent<SpriteRenderer>();
		// Size stays a zero vector when the balloon has no SpriteRenderer, which includes the
		// "Empty" placeholder.
		if (sprite != null)
		{
			Size = sprite.sprite.bounds.size;
		}
	}

	/// <summary>
	/// 吹き出しのプレハブを取得する
	/// </summary>
	/// <param name="param"></param>
	private GameObject GetCommentGo(OnlineChatParamList.OnlineChatParam param)
	{
		// PCによる文字列の入力間違いを吸収する
		FukidashiType fukidashiType = ConvertStringToFukidashiType(param.fukidashiType);
		// The first list entry for the type is used. A type with no entry, an empty prefab name or
		// a missing asset gives a blank "Empty" object instead of failing.
		string prefabName = m_prefabList
			.Where(x => x.fukidashiType == fukidashiType)
			.Select(y => y.prefabName)
			.FirstOrDefault();

		if (string.IsNullOrEmpty(prefabName))
		{
			return new GameObject("Empty");
		}

		var prefab = AssetBundleManager.I.Get<GameObject>(AssetBundleLabel.Effects__Casino__Common__OnlineChat, prefabName);
		if (prefab == null)
		{
			return new GameObject("Empty");
		}

		return (GameObject)Instantiate(prefab);
	}

	private FukidashiType ConvertStringToFukidashiType(string str)
	{
		// Any unrecognised string, null included, falls back to NORMAL.
		switch (str)
		{
			case "NORMAL":
				return FukidashiType.NORMAL;
			case "HAPPY":
				return FukidashiType.HAPPY;
			case "MOYA":
				return FukidashiType.MOYA;
			case "KAKU":
				return FukidashiType.KAKU;
			case "BOMB":
				return FukidashiType.BOMB;
			default:
				return FukidashiType.NORMAL;
		}
	}

	/// <summary>
	/// チャット文言の削除
	/// </summary>
	/// <param name="onComplete">破棄処理終了時に呼ぶCallback</param>
	public IEnumerator DestroyChat(Action<bool> onComplete = null)
	{		
		// The coroutine waits 1.8 s, plays the fade, waits 0.2 s more and then destroys the
		// balloon, skipping each step if DestroyChatEarly already ran.
		yield return new WaitForSeconds(1.8f);
		
		if (!m_destroyFlag)
		{
			animation.Play("FadeOutEarly");
		}

		yield return new WaitForSeconds(0.2f);

		if (!m_destroyFlag)
		{
			Destroy(gameObject);
			m_destroyFlag = true;
		}

		if (onComplete != null)
		{
			onComplete(m_destroyFlag);
		}
	}

	public void DestroyChatEarly()
	{
		if (!m_destroyFlag)
		{
			Destroy(gameObject);
			m_destroyFlag = true;
		}
	}
}
