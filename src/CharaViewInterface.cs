/*
 * Declares two view hooks: placing a Zawa effect under a parent, and filling a skill icon with its
 * name label.
 */
using UnityEngine;

public interface CharaViewInterface
{
  void SetZawaEffect(int charaResourceId, Transform parent, bool ui = false);

  void SetSkillIcon(CasinoSkill casinoSkill, CasinoUI2DSprite skillIcon, UILabel nameText, float spriteSize);
}
