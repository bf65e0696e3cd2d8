/*
 * Shows a dice result panel: the values side by side and their sum, a background and a sound
 * chosen by the outcome, and an extra effect only when every value is the same.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SicBoNumberResult : MonoBehaviour
{
    [SerializeField]
    UI2DSprite m_Background;
    [SerializeField]
    UI2DSprite m_Background2;

    [SerializeField]
    UILabel m_NumberText;

    [SerializeField]
    UILabel m_sumText;

    [SerializeField]
    GameObject m_effectRoot;

    public void Show(List<int> numbers)
    {
        int number = 0;
        string result = string.Empty;
        for (int i = 0; i < numbers.Count; i++)
        {
            number += numbers[i];
            // Values are joined with no separator, e.g. 3, 5, 5 shows "355" with a sum of 13.
            result += numbers[i].ToString();
        }

        int soundPath = 209;
        string BgName = "result_bg_zorome";
        // All values equal keeps the default background and sound and turns the effect on;
        // otherwise the sum picks the big or small background, and a sum outside 4 to 17, such as
        // for an empty list, keeps the default background but still switches sound.
        bool zorome = numbers.Distinct().Count() == 1;

        if (!zorome)
        {
            if (SicBoBetTableController.SICBO_BIG_MIN <= number && number <= SicBoBetTableController.SICBO_BIG_MAX)
            {
                BgName = "result_bg_big";
            }
            else if (SicBoBetTableController.SICBO_SMALL_MIN <= number && number <= SicBoBetTableController.SICBO_SMALL_MAX)
            {
                BgName = "result_bg_small";
            }

            soundPath = 203;
        }

        m_Background.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineSicBo.ToString(), BgName, true);
        m_Background2.sprite2D = Singleton<AssetBundleManager>.I.Get<Sprite>(AssetBundleLabel.Sprites__OnlineSicBo.ToString(), BgName, true);
        m_sumText.text = number.ToString();
        m_NumberText.text = result;

        Singleton<SoundManager>.I.PlaySound(soundPath, false, false, 1f);

        m_effectRoot.SetActive(zorome);

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
