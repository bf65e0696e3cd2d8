/*
 * Keeps four global speed multipliers that change together. Setting speedKind picks a SpeedKind
 * and recomputes every scale, and the rest of the game only reads them through the getters. Until
 * the setter first runs, all four scales stay at 1.0, even though the stored kind already reads
 * Normal.
 */
using UnityEngine;

/// <summary>
/// ゲームの時間制御
/// </summary>
public static class GameTime
{
	/// <summary>
	/// 動きの速度スケールタイプ
	/// どれを使用してもトータルはMOVE_TIME_SCALE_NORMALになる
	/// 
	/// timeScale      … 元の時間ｘ1.0(Time.time とかは高速化しない)
	/// motionTimeScale… 動きのすばやさ×1000/2250倍(普段は当然1.3倍) ※難しいので使わない
	/// moveTimeScale  … 移動の速さ×2.2倍
	/// waitTimeScale  … 何かを待つ間の時間×1000/2250倍
	/// </summary>
	public enum SpeedKind
	{
		Normal, // 通常速度(デフォルト)
		High, // 高速(残席がない時に使用している)
		Tutorial, // チュートリアル用高速
		ResortSimulate, // リゾートシミュレートの高速(スロット以外の全ての状態遷移が超高速になる)
		// NOTE 新しいスピードを追加したら
		// 下のspeedKind:setterにも記述すること
	}

	// 定数

	// 通常動作スピード
	public static float MOVE_TIME_SCALE_NORMAL = 2.25f;
	// チュートリアル用高速速度
	public static float MOVE_TIME_SCALE_TUTORIAL = MOVE_TIME_SCALE_NORMAL;
	// リゾートシミュレート高速速度
	public static float MOVE_TIME_SCALE_SIMULATE = MOVE_TIME_SCALE_NORMAL * 30;
	
	// 現在の速度タイプ
	private static SpeedKind m_speedKind = SpeedKind.Normal;
	
	// 通常時間（正道のみ速度変更することが多い）
	private static float m_timeScale = 1.0f;
	// アニメーション速度
	private static float m_motionTimeScale = 1.0f;
	// 移動速度
	private static float m_moveTimeScale = 1.0f;
	// 待ち時間
	private static float m_waitTimeScale = 1.0f;
	
	/// <summary>
	/// 正道のtimeScale（たまにこれを使用したいケースがある）
	/// </summary>
	public static float	timeScale	{ get { return m_timeScale; } }
	/// <summary>
	/// アニメーション速度
	/// </summary>
	public static float	motionTimeScale	{ get { return m_motionTimeScale; } }
	/// <summary>
	/// 移動速度
	/// </summary>
	public static float	moveTimeScale { get { return m_moveTimeScale; } }
	/// <summary>
	/// 待ち速度
	/// </summary>
	public static float	waitTimeScale	{ get { return m_waitTimeScale; } }
	/// <summary>
	/// 現在の速度種類
	/// </summary>
	public static SpeedKind	speedKind { 
		get { return m_speedKind; }
		// Each assignment rewrites all four scales from the constants as they are at that moment.
		// A kind without a case here would change m_speedKind but keep the previous scales.
		set { 
			m_speedKind	= value;
			
			// 値のチェック
			switch (m_speedKind) {
				case SpeedKind.Normal:
					// With 2.25 this gives timeScale 1/2.25 ≈ 0.444 and moveTimeScale 2.25, so
					// their product is 1, while motion is fixed at 1.3 and waiting is unscaled.
					m_timeScale	= 1.0f/MOVE_TIME_SCALE_NORMAL;
					m_motionTimeScale = 1.3f;
					m_moveTimeScale	= MOVE_TIME_SCALE_NORMAL;
					m_waitTimeScale	= 1.0f;
					break;

				case SpeedKind.High: // モデルの移動、アニメーションは通常通り、それ以外は高速
					// Here timeScale 0.1 times motion or move 10 gives 1, and waitTimeScale is
					// 2.25 / 10 = 0.225.
					m_timeScale	= 1.0f/10.0f;
					m_motionTimeScale = 1.0f*10.0f;
					m_moveTimeScale	= 1.0f*10.0f;
					m_waitTimeScale	= (MOVE_TIME_SCALE_NORMAL/10.0f);
					break;

				case SpeedKind.Tutorial:
					m_timeScale	= 1.0f/MOVE_TIME_SCALE_TUTORIAL;
					m_motionTimeScale = 1.3f;
					m_moveTimeScale	= MOVE_TIME_SCALE_TUTORIAL;
					// TUTORIAL is initialised from NORMAL, so unless either field is reassigned
					// this is 2.25 / 2.25 = 1.0 and the case behaves like Normal.
					m_waitTimeScale	= (MOVE_TIME_SCALE_NORMAL/MOVE_TIME_SCALE_TUTORIAL);
					break;

				case SpeedKind.ResortSimulate:
					m_timeScale	= 1.0f/MOVE_TIME_SCALE_SIMULATE;
					m_motionTimeScale = MOVE_TIME_SCALE_SIMULATE;
					m_moveTimeScale	= MOVE_TIME_SCALE_SIMULATE;
					// With SIMULATE = 2.25 × 30 = 67.5, timeScale is about 0.0148 and
					// waitTimeScale is 2.25 / 67.5 = 1/30.
					m_waitTimeScale	= (MOVE_TIME_SCALE_NORMAL/MOVE_TIME_SCALE_SIMULATE);
					break;
			}
		}
	}
}
