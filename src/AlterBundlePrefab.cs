using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Master-data row pairing an alter type with a prefab to spawn from an asset bundle, an optional
/// sound and a wait before spawning.
/// </summary>
[Serializable]
public class AlterBundlePrefab
{
	public const int NO_SOUND = 0;

	[SerializeField]
	private int m_typeVal;

	[SerializeField]
	private string m_label;

	[SerializeField]
	private string m_name;

	[SerializeField]
	private float m_second;

	[SerializeField]
	private int m_soundId = NO_SOUND;

	[SerializeField]
	private int m_load = 1;

	public AlterBundlePrefab(string strVal, object values)
	{
		// The type comes from the dictionary key string, not from a field inside the values.
		m_typeVal = Util.ConvertInt(strVal);

		// If values is not a dictionary this cast yields null, and the parse calls below receive
		// null.
		var valuesDic = values as Dictionary<string, object>;
		m_label = Util.ParseString(valuesDic, "label");
		m_name = Util.ParseString(valuesDic, "asset");
		m_second = Util.ParseFloat(valuesDic, "sec");
		m_soundId = Util.ParseInt(valuesDic, "sid", NO_SOUND);    // 指定がなければ音無し.
		// Any load value other than 1, including 0 or a negative, makes load false.
		m_load = Util.ParseInt(valuesDic, "load", 1);
	}

	/// <summary>
	/// アルターのタイプ.
	/// </summary>
	/// <value>The type value.</value>
	public int typeVal { get { return m_typeVal; } }


	/// <summary>
	/// 格納先のアセットバンドル名.
	/// レイアウトによって変更される.
	/// </summary>
	/// <value>The label.</value>
	public string label { get { return m_label; } }


	/// <summary>
	/// アセットバンドルに格納されたプレハブ名.
	/// </summary>
	/// <value>The name.</value>
	public string name { get { return m_name; } }


	/// <summary>
	/// 生成待ち秒数.
	/// </summary>
	/// <value>The second.</value>
	public float second { get { return m_second; } }


	/// <summary>
	/// SE.
	/// </summary>
	/// <value>The sound identifier.</value>
	public int soundId { get { return m_soundId; } }


	/// <summary>
	/// ロードするか否か.
	/// </summary>
	/// <value><c>true</c> if load; otherwise, <c>false</c>.</value>
	public bool load { get { return m_load == 1; } }


	/// <summary>
	/// 音の再生.
	/// </summary>
	public void PlaySound()
	{
		// Only positive ids play; NO_SOUND (0) and negative ids stay silent.
		if (NO_SOUND < soundId)
		{
			Singleton<SoundManager>.I.PlaySound(soundId, false, false, 1f);
		}
	}


	/// <summary>
	/// 時間指定ウェイトを返す.
	/// </summary>
	/// <returns>The wait.</returns>
	/// <param name="obj">Object.</param>
	public YieldInstruction Wait<T>(T obj) where T : MonoBehaviour
	{
		// The coroutine runs on obj, so stopping or destroying obj ends the wait early.
		return obj.StartCoroutine(Wait());
	}


	/// <summary>
	/// 時間指定ウェイト.
	/// </summary>
	/// <returns>The wait.</returns>
	public IEnumerator Wait()
	{
		// 秒0の場合は、Yieldで評価しなくても良いという事でこれで.

		if (0f < m_second)
		{
			// A zero or negative second ends the coroutine at once without waiting a frame.
			yield return new WaitForSeconds(m_second);
		}
	}
}
