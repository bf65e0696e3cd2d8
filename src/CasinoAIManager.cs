/*
 * Places and moves casino NPCs: security guards at given anchors, statue avatars for top league
 * ranks, and the rival character. Guards created by CreateSecurityPolices are kept in m_spList,
 * which ResetVipDisp and MoveSp later re-parent or shift, so those calls only affect guards
 * created earlier.
 */
using UnityEngine;
using System.Collections.Generic;

public class CasinoAIManager : CasinoAIManagerAbstract
{
	private List<CasinoCharaView> m_spList = new List<CasinoCharaView>();

	/// <summary>
	/// Nothing is created unless the inherited background view exists; each guard is scaled to 1.2
	/// and registered with it for culling at distance 30.
	/// </summary>
	public void CreateSecurityPolices( List<Transform> securityPolicePoses )
	{
		if (m_casinoBgView != null)
		{
			// 警備員を作成
			foreach (var securityPolicePos in securityPolicePoses)
			{
				var spObj = CreateCharacter(
					playingOnlineGameType: OnlineGame.Type.None,
					characterResourceId: GetSecurityPoliceCharacterModelId(),
					parent: securityPolicePos.gameObject,
					initLocalPos: Vector3.zero,
					uid: -4,
					playerName: string.Empty,
					instantiatedAction: instantiatedObj =>
					{
						instantiatedObj.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
					});
				m_spList.Add(spObj);

				if (m_casinoBgView != null && spObj != null)
				{
					m_casinoBgView.AddCulling3DObject(spObj.transform, 30f);
				}
			}
		}
	}

	/// <summary>
	/// VIP演出時に警備員の位置うごかす
	/// </summary>
	public void ResetVipDisp( List<Transform> securityPolicePoses )
	{
		// Guards are paired with anchors in creation order; guards beyond the anchor count stay
		// where they are.
		var index = 0;
		foreach (var spObj in m_spList)
		{
			if (index < securityPolicePoses.Count)
			{
				spObj.transform.parent = securityPolicePoses[index];
				spObj.transform.localPosition = Vector3.zero;
				index++;
			}
		}
	}

	/// <summary>
	/// Ranks map to anchors in order, the first getting the gold statue type, the second silver and
	/// the third bronze; ranks beyond the anchor count are skipped, and each used anchor's parent
	/// is made active.
	/// </summary>
	public void CreateTopRankCharas( List<OnlineCasinoController.LeagueTopRank> ranks, List<Transform> topRankCharaPoses )
	{
		var ridx = 0;
		var onlineTypes = new OnlineGame.Type[] { OnlineGame.Type.StatueGold, OnlineGame.Type.StatueSilver, OnlineGame.Type.StatueBronze };
		foreach (var rankInfo in ranks)
		{
			if (ridx < topRankCharaPoses.Count)
			{
				var onlineType = onlineTypes[ridx];
				var charaObj = CreateCharacter(
					playingOnlineGameType: onlineType,
					characterResourceId: Singleton<ServerDataManager>.I.GetAvatarModelId(rankInfo.m_aId),
					parent: topRankCharaPoses[ridx].gameObject,
					initLocalPos: Vector3.zero,
					uid: -6,
					playerName: string.Empty,
					instantiatedAction: instantiatedObj =>
					{
					});

				topRankCharaPoses[ridx].parent.gameObject.SetActive( true );

				ridx ++;
			}
		}
	}

	public void WalkRival( Vector3 pos )
	{
		if( m_rivalCharaView != null )
		{
			m_rivalCharaView.MoveToRival( pos );
		}
	}

	/// <summary>
	/// Shifts each guard's anchor 1.25 away from x = 0 when move is true and toward it when false;
	/// an anchor at x = 2 moves to 3.25, one at x = -2 to -3.25.
	/// </summary>
	public void  MoveSp (bool move)
	{
		foreach (var spObj in m_spList)
		{
			var dir = move ? 1f : -1f;
			var x = spObj.transform.parent.localPosition.x >= 0f ? 1.25f * dir : -1.25f * dir;
			spObj.transform.parent.localPosition = new Vector3(spObj.transform.parent.localPosition.x + x, spObj.transform.parent.localPosition.y, spObj.transform.parent.localPosition.z);
		}
	}
}
