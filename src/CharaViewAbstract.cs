using UnityEngine;

/// <summary>
/// Base of the views that show a character model outside the casino floor, with its casino skill icon and the buzz effect
/// of a star avatar.
/// </summary>
public abstract class CharaViewAbstract : MonoBehaviour, CharaViewInterface
{
	private GameObject m_zawaEffect;

	public void SetZawaEffect(int charaResourceId, Transform parent, bool ui = false)
	{
		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(charaResourceId);
		if (avatar == null || !avatar.zawa)
		{
			if (m_zawaEffect != null)
			{
				Destroy(m_zawaEffect);
				m_zawaEffect = null;
			}
			return;
		}
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(AssetBundleLabel.Effects__Chara.ToString(), "ZawaEffect", asset =>
		{
			if (m_zawaEffect == null && parent != null)
			{
				m_zawaEffect = (GameObject)Instantiate(asset);
				m_zawaEffect.transform.parent = parent;
				m_zawaEffect.transform.localPosition = Vector3.zero;
				if (ui)
				{
					m_zawaEffect.SetLayer(parent.gameObject.layer, true);
				}
			}
		}, null, null, true, PosType.TAIL, true);
	}

	/// <summary>
	/// The icon sits left of the name, spriteSize further out; without a skill it is hidden.
	/// </summary>
	public void SetSkillIcon(CasinoSkill casinoSkill, CasinoUI2DSprite skillIcon, UILabel nameText, float spriteSize)
	{
		ShowSkillIcon(casinoSkill, skillIcon, nameText, spriteSize);
	}

	public static void ShowSkillIcon(CasinoSkill casinoSkill, CasinoUI2DSprite skillIcon, UILabel nameText, float spriteSize)
	{
		if (skillIcon == null)
		{
			return;
		}
		if (casinoSkill == null)
		{
			skillIcon.gameObject.SetActive(false);
			return;
		}
		skillIcon.SetAssetName(casinoSkill.GetSkillIconName(), false);
		Vector3 pos = nameText.transform.localPosition;
		pos.x -= nameText.localSize.x * 0.5f + spriteSize;
		skillIcon.transform.localPosition = pos;
		skillIcon.gameObject.SetActive(true);
	}
}
