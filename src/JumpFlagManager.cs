/*
 * Shows at most one jump-flag button in the scene, built from the server's flag list. Check either
 * loads the shared flag prefab or destroys it. _LoadOrigin instantiates the prefab asynchronously,
 * once, and then runs _SetupFlags. _SetupFlags takes the first flag whose time window contains now
 * and whose parameters suit the scene, builds the button name and animations, and reveals the
 * object after its mesh label loads. All methods share m_FlagOrigin as the one flag object.
 */
using System.Collections.Generic;
using UnityEngine;

public class JumpFlagManager : Singleton<JumpFlagManager>
{
	public enum eSceneType
	{
		None,
		Resort,
		Casino,
		Vip,
		Extra,
	}
	/// <summary>
	/// With None, Check returns at once, so scenes that keep the default never show a flag.
	/// </summary>
	[SerializeField] private eSceneType m_SceneType = eSceneType.None;
	[SerializeField] private AnimationClip[] m_ButtonAnimClip = null;
	private GameObject m_FlagOrigin = null;
	/// <summary>
	/// This vertical step is applied once when ranking is active, and once more for each flag
	/// already placed.
	/// </summary>
	private readonly float kOffsetY = -85f;
	private static AssetBundleFailedCallback bac = null;

    void OnDestroy()
    {
        if (m_FlagOrigin != null)
        {
            Destroy(m_FlagOrigin);
        }

        m_FlagOrigin = null;
    }

    /// <summary>
    /// Returns null when the string is not an integer, when no ServerDataManager instance exists,
    /// or when the id is missing from the map, so callers must handle null.
    /// </summary>
    public JumpFlag GetJumpFlagModel(string idStr)
    {
        int id;
        if (!int.TryParse(idStr, out id))
        {
            return null;
        }

        if (Singleton<ServerDataManager>.I == null)
        {
            return null;
        }

        if (!Singleton<ServerDataManager>.I.jumpFlagMap.ContainsKey(id))
        {
            return null;
        }

        return Singleton<ServerDataManager>.I.jumpFlagMap[id];
    }

    // ヌルチェック＆SetActiveするだけ
    public void SetVisible(bool bVisible)
    {
        if (m_FlagOrigin != null)
        {
            m_FlagOrigin.SetActive(bVisible);
        }
    }

    /// <summary>
    /// When the list is null or empty, the loaded object is destroyed rather than hidden, so the
    /// next non-empty Check loads it again.
    /// </summary>
    public void Check()
	{
		if (m_SceneType == eSceneType.None)
		{
			return;
		}

		List<JumpFlag> jumpFlags = Singleton<ServerDataManager>.I.jumpFlags;
		if (jumpFlags != null && jumpFlags.Count > 0)
		{
            _LoadOrigin();
		}
		else
		{
			if (m_FlagOrigin != null)
			{
				Destroy(m_FlagOrigin);
			}
			m_FlagOrigin = null;
		}
	}

	private void _LoadOrigin()
	{
		// The object is instantiated only once and later calls reuse it. The error callback does
		// nothing, so after a failed load m_FlagOrigin stays null and no flag appears.
		if (m_FlagOrigin == null)
		{
			string filename = PartialAssetBundleLabel.Effects__Common__Flag__.ToString() + "FlagUICommon";
			Singleton<ResourceManager>.I.InstantiateGameObjectAsync(filename, "FlagUICommon",
				(GameObject instantiatedObject) =>
				{
					instantiatedObject.transform.localScale = Vector3.one;
					Util.RefreshShader(instantiatedObject);
					m_FlagOrigin = instantiatedObject;
					// It stays hidden until a valid flag is found and its mesh label has loaded.
					m_FlagOrigin.SetActive(false);
					_SetupFlags();
					return;
				},
				(NetworkErrorCode errorCode) =>
				{
					return;
				},
				transform, Vector3.zero, false);
		}
		else
		{
			_SetupFlags();
		}
	}

	//DWの順位決定戦を表示している時と終了直後のクロックの期間中は旗を表示しない
	private void _SetupFlags()
	{
		//DWフラグ（順位決定戦中、終了直後のみ使用するフラグ）
		bool isRanking = Singleton<ServerDataManager>.I.isWinRanking || Singleton<ServerDataManager>.I.winRankingTermed;
		// During or just after ranking, Casino sets up no flag at all, while other scenes still
		// set one up, shifted down.
		if (isRanking && m_SceneType == eSceneType.Casino)
		{
			return;
		}
		
		//順位決定戦では旗の出現数を１つに変更
		int showMax = 1;
		if (showMax == 0)
		{
			return;
		}
		long now = Util.UnixTimestamp;

		// For example, y is 90 + (-85) = 5 with ranking and 90 without it.
		float y = 90f + (isRanking ? kOffsetY : 0f);
		int count = 0;
		for (int i = 0; i < Singleton<ServerDataManager>.I.jumpFlags.Count; i++)
		{
			if (count >= showMax)
			{
				break;
			}

			JumpFlag jumpFlag = Singleton<ServerDataManager>.I.jumpFlags[i];
			if (jumpFlag.startDate == 0 || jumpFlag.endDate == 0)
			{
				continue;
			}

			// Flags with a zero date, or with now outside the inclusive range from startDate to
			// endDate, are skipped.
			if (jumpFlag.startDate > now || now > jumpFlag.endDate)
			{
				continue;
			}

			// Resort reads the Resort parameters, and every other scene, Vip and Extra included,
			// reads the Casino ones.
			var paramMap = jumpFlag.GetParamMap(m_SceneType == eSceneType.Resort ? eSceneType.Resort : eSceneType.Casino);
			if (!paramMap.ContainsKey("p1"))
			{
				continue;
			}

			if (m_SceneType == eSceneType.Vip || m_SceneType == eSceneType.Extra)
			{
				if (!paramMap.ContainsKey("p5"))
				{
					continue;
				}

				int bitVal = Util.ParseInt(paramMap, "p5", 0);
				// p5 is a bitmask indexed by enum value: Vip (3) needs bit 8 and Extra (4) needs
				// bit 16, so p5 = 24 allows both.
				if ((bitVal & (1 << (int)m_SceneType)) == 0)
				{
					continue;
				}
			}

			int diplayEventType = 0;
			if (paramMap.ContainsKey("p0"))
			{
				diplayEventType = Util.ParseInt(paramMap, "p0", 0);
			}

			string siteName = string.Empty;
			if (paramMap.ContainsKey("p1"))
			{
				siteName = Util.ParseString(paramMap, "p1");
			}

			string tag = string.Empty;
			if (paramMap.ContainsKey("p2"))
			{
				tag = Util.ParseString(paramMap, "p2");
			}

			int dialogId = 0;
			if (paramMap.ContainsKey("p3"))
			{
				dialogId = Util.ParseInt(paramMap, "p3", 0);
			}

			int payFlag = 0;
			if (paramMap.ContainsKey("p4"))
			{
				payFlag = Util.ParseInt(paramMap, "p4", 0);
			}

			GameObject flagObject = m_FlagOrigin;
            // The object is activated briefly because GetComponentInChildren skips inactive
            // objects.
            flagObject.SetActive(true);

            BoxCollider coll = flagObject.GetComponentInChildren<BoxCollider>();
			if (coll == null)
			{
				return;
			}

			SkinnedMeshRenderer mesh_renderer = flagObject.GetComponentInChildren<SkinnedMeshRenderer>();
			if (mesh_renderer == null)
			{
				return;
			}

			flagObject.SetActive(false);

			flagObject.transform.SetParent(transform);
            // The first flag sits at (-60, y), and each further one would sit 85 units lower.
            flagObject.transform.localPosition = new Vector3(-60f, y + kOffsetY * count);
			flagObject.transform.localScale = Vector3.one;

	        string btnName = string.Empty;
			// For example, with siteName "shop" and dialogId 7, type 2 gives "shop_7_1", type 1
			// gives "shop_7", and any other type uses the flag id. When payFlag is 1, "_1" is
			// appended, so type 2 becomes "shop_7_1_1".
			switch (diplayEventType)
			{
			case 2:
				btnName = siteName + "_" + dialogId + "_1";
				break;
			case 1:
				btnName = siteName + "_" + dialogId;
				break;
			default:
				btnName = siteName + "_" + jumpFlag.id;
				break;
			}
			if (payFlag == 1)
			{
				btnName += "_1";
			}

			Button jumpFlagbutton = coll.gameObject.GetComponent<Button>();
			if (jumpFlagbutton == null)
			{
				jumpFlagbutton = coll.gameObject.AddComponent<Button>();
			}
			jumpFlagbutton.SetBtnName(btnName);
            jumpFlagbutton.useHighlight = false;

			Animation anim = coll.gameObject.GetComponent<Animation>();
			if (anim == null)
			{
				anim = coll.gameObject.AddComponent<Animation>();
			}
			// Clips are registered under their own names for playback by name, and autoplay is off
			// so none of them starts on its own.
			for (int j = 0; j < m_ButtonAnimClip.Length; j++)
			{
				anim.AddClip(m_ButtonAnimClip[j], m_ButtonAnimClip[j].name);
			}
			anim.playAutomatically = false;

			// Only x comes from the flag, and y and z keep the prefab's values.
			jumpFlagbutton.transform.localPosition = new Vector3(jumpFlag.xOffset, jumpFlagbutton.transform.localPosition.y, jumpFlagbutton.transform.localPosition.z);

			CasinoMesh jumpFlagMeshComponent = mesh_renderer.gameObject.GetComponent<CasinoMesh>();
			if (jumpFlagMeshComponent == null)
			{
				jumpFlagMeshComponent = mesh_renderer.gameObject.AddComponent<CasinoMesh>();
			}
			// The flag becomes visible only in this callback, after the mesh label has been set.
			jumpFlagMeshComponent.SetLabelName(jumpFlag.abLabel, jumpFlag.abName, () => 
			{
				flagObject.SetActive(true);
				return;
			});

			// Only flags that reach this point are counted, so skipped flags do not use up
			// showMax.
			count++;
		}
	}
}
