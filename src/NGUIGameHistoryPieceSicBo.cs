/*
 * Fills a Sic Bo history entry: dice values are concatenated into the text label, summed into the
 * total label, and choose a Big, Small or Same sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NGUIGameHistoryPieceSicBo: NGUIGameHistoryPiece
{
	[SerializeField] private UILabel m_totalTextLabel; //大小表示に使用する合計値

	public void Set(List<int> numbers)
	{
		var total = 0;
		var text = string.Empty;
		for (var i = 0; i < numbers.Count; i++)
		{
			total += numbers[i];
			text += numbers[i];
		}
		var sprite = SpriteType.Same;
		// Triples keep Same; otherwise sums 11 to 17 are Big and 4 to 10 Small, e.g. 2,3,6 gives
		// 11, Big.
		if (1 < numbers.Distinct().Count())
		{
			if (11 <= total && total <= 17)
			{
				sprite = SpriteType.Big;
			}
			else if (4 <= total && total <= 10)
			{
				sprite = SpriteType.Small;
			}
		}
		base.Set(sprite);
		
		m_textLabel.text = text;
		m_totalTextLabel.text = total.ToString();
        m_textLabel.gameObject.SetActive(true);

	}
}
