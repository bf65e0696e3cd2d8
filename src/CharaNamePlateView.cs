/*
 * Drives a character name plate: frame and icon sprites are swapped by enum through name lookups
 * in each sprite's current atlas, the player name and chip count are set as text, and an optional
 * gauge timer shows remaining time. CreateGaugeTimer has to run before SetRemainingTime, which
 * otherwise dereferences a null timer.
 */
using System.Collections.Generic;
using UnityEngine;


public class CharaNamePlateView : MonoBehaviour
{
	public enum Frame
	{
		Normal,
		Enemy,   
		Count
	}
	
	public enum Icon
	{
		Wolf,
		Cat,
		Eagle,
		BB,
		Count
	}
	
	[SerializeField] private exSprite m_frame                           = null;    // フレーム
	
	private Dictionary<Frame, string> m_frameImageNames = new Dictionary<Frame, string>
	{
		{Frame.Normal, "chara_waku"},
		{Frame.Enemy, "chara_waku_teki"},
	};

	[SerializeField] private exSpriteFont m_playerName                  = null;    // プレイヤー名
	[SerializeField] private exSpriteFont m_chip                        = null;    // チップ数    

	[SerializeField] private exSprite m_icon                            = null;     // アイコン
	private Dictionary<Icon, string>      m_iconImageNames = new Dictionary<Icon, string>
	{
		{Icon.Wolf, "chara_wolf"},
		{Icon.Cat, "chara_cat"},
		{Icon.Eagle, "chara_eagle"},
		{Icon.BB, "chara_bb"},
	};
	                             
	[SerializeField] private Transform m_gaugeTimerRoot                 = null;    // ゲージタイマのルート
	private GaugeTimer m_gaugeTimer                                     = null;    // ゲージタイマ
	
	
	public void SetFrame(Frame frame)
	{
		exAtlas atlas = m_frame.atlas;
		// Frame.Count has no name entry, so passing it throws KeyNotFoundException here.
		m_frame.SetSprite(atlas, atlas.GetIndexByName(m_frameImageNames[frame]), false);
		
		// Every frame other than Normal is drawn 1.55 times larger in x and y.
		if (frame == Frame.Normal)
		{
			m_frame.transform.localScale = Vector3.one;
		}
		else
		{
			m_frame.transform.localScale = new Vector3(1.55f, 1.55f, 1f);
		}
	}
	
	public void SetNameColor(Color color, Color outlineColor)
	{
		// One color for both top and bottom gives the name a flat fill with no gradient.
		m_playerName.topColor = color;
		m_playerName.botColor = color;
		
		m_playerName.outlineColor = outlineColor;
	}
	
	public void SetPlayerName(string playerName)
	{
		m_playerName.text = playerName;
	}
	
	public void SetChip(int chip)
	{
		m_chip.text = chip.ToString();
	}
	
	public void SetChipString(string chip)
	{
		m_chip.text = chip;
	}
	
	void Awake()
	{
	}
	                           
	public void SetIcon(Icon icon)
	{
		// Unlike SetFrame, a value without a name entry, such as Icon.Count, is ignored instead of
		// throwing.
		if(m_iconImageNames.ContainsKey(icon) == false)
		{
			return;
		}

		exAtlas atlas = m_icon.atlas;
		m_icon.SetSprite(atlas, atlas.GetIndexByName(m_iconImageNames[icon]), false);
	}
	
	/// <summary>
	/// Create the gauge timer.
	/// </summary>
	public void CreateGaugeTimer(
		GaugeTimer prefab,	
		GaugeTimer.OnFinishGaugeAnimeDelegate onFinishGaugeAnimeDelegate)
	{
		// Each call instantiates a new timer and replaces the stored reference.
		m_gaugeTimer = (GaugeTimer)GameObject.Instantiate(prefab);
		
		m_gaugeTimer.transform.parent = m_gaugeTimerRoot;
		// Assigning transform.parent keeps the world pose, so local position and scale are reset
		// to put the timer at the root's origin at unit scale.
		m_gaugeTimer.transform.localPosition = Vector3.zero;
		m_gaugeTimer.transform.localScale = Vector3.one;
		
		m_gaugeTimer.onFinishGaugeAnimeDelegate = onFinishGaugeAnimeDelegate;
	}
	
	/// <summary>
	/// Sets the remaining time.
	/// </summary>
	/// <param name="remainingTime">Remaining time.</param>
	public void SetRemainingTime(float remainingTime)
	{
		m_gaugeTimer.SetRemainingTime(remainingTime);
	}
}
