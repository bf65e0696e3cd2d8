/*
 * Contract for a skill-game player: skill and thumbnail transforms, its OnlinePlayer, and show and
 * hide calls for active and inactive skill effects.
 */
using UnityEngine;

public interface ISkillGamePlayer
{
  Transform SkillTrans { get; }

  Transform ThumbnailTrans { get; }

  OnlinePlayer OnlinePlayer { get; }

  //スキルアイコンを表示する演出を表示する
  void ShowActiveSkillEffect(CasinoSkill casinoSkill);

  //スキルアイコンを非表示にする
  void HideActiveSkillEffect();

  // ディアクティブ
  void ShowDeactiveSkillEffect();

  //非表示
  void HideDeactiveSkillEffect();
}
