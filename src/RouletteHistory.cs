/*
 * Adds roulette results to a UIGameHistory list, filling each new entry with the number, its wheel
 * color and the render camera.
 */
using UnityEngine;

/// <summary>
/// ルーレット履歴リスト
/// </summary>
public class RouletteHistory : UIGameHistory
{
	// 結果追加
	public RouletteHistoryResult AddResult(int number)
	{
		var result = AddResult();	// GameObjectを作る

		// 登録
        RouletteHistoryResult script = result.GetComponent<RouletteHistoryResult>();
		string color = CasinoRouletteView.GetNumberColor(number);
        script.Set(number, color, m_RenderCamera);
		result.SetActive(false);	// Awake前に数値を決めると、Awake後にPlaneの大きさが変更されるので

		return script;
	}
}
