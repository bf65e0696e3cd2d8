/*
 * Displays the user's chip total with a label that eases toward the target value, and plays coin
 * drop effects when chips are collected. SetChip and AddChip change only the target m_chip. Update
 * moves m_chipShow toward it each frame unless a collection effect is running; CollectChip starts
 * that pause and a coin's end callback ends it. The coin prefab is loaded once in Awake and
 * instantiated per coin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class UserChipView : MonoBehaviour
{
	[SerializeField] private long m_chip;
	[SerializeField] private long m_chipShow;

	[SerializeField] private UILabel m_chipText;
	[SerializeField] public  Transform m_btnMask;
	[SerializeField] private Button m_chipExtensionButton;
	[SerializeField] private Camera m_camera;
	private GameObject m_resDropChipEffect;
	private bool m_isParseChipShow;
	[SerializeField] private Button m_chipButton;
	[SerializeField] private DropItemEffect m_dropChipEffect;
	[SerializeField] private Transform m_effectParent;
	[SerializeField] private Transform m_chipPos;
	[SerializeField] private Animation m_chipAnimation;
	
    public Button chipExtensionButton 
	{
		get {
			return m_chipExtensionButton;
		}
	}

	public Button chipButton
	{
		get {
			return m_chipButton;
		}
	}

	// Use this for initialization
	void Awake () 
	{
		Util.GetResource<GameObject>(ref m_resDropChipEffect, "Prefabs/Effect/Collect/DropChip");
	}
	
	public void Init(long chip, Camera cam) 
	{
		SetCamera(cam);
		m_chip = m_chipShow = chip;
		m_chipText.text = chip.ToString();
	}

	public void SetCamera(Camera cam)
	{
		m_camera = cam;
	}
	
	public void SetLayer(Transform root, int layer)
	{
		// Applies the layer to root and, recursively, to every descendant.
		root.gameObject.layer = layer;
        foreach (Transform trans in root)
        {
            SetLayer(trans, layer);
        }
	}

	public void SetChip(int chip)
	{
		m_chip = chip;
	}
	
	public void AddChip(int addChip)
	{
		m_chip += addChip;
	}
	
	void Update()
	{
		if (!m_isParseChipShow)
		{
			if (m_chipShow < m_chip)
			{
				// Steps by three times the gap per second, rounded up so any positive gap moves by
				// at least 1. A gap of 1000 at 0.016 seconds steps 48, and the clamp stops
				// overshoot.
				m_chipShow += Util.CeilToLong(Time.deltaTime * (m_chip - m_chipShow) * 3);
				if (m_chipShow > m_chip)
				{
					m_chipShow = m_chip;
				}
				DrawChipShow();
			}
			else if (m_chipShow > m_chip)
			{
				m_chipShow -= Util.CeilToLong(Time.deltaTime * (m_chipShow - m_chip) * 3);
				if (m_chipShow < m_chip)
				{
					m_chipShow = m_chip;
				}
				DrawChipShow();
			}
		}
	}

	private void DrawChipShow()
	{
		m_chipText.text = Util.GetChipString(m_chipShow);
	}

    public void CollectChip(int money, Vector3 collectPos, Camera camera, int effectCount)
    {
        Singleton<SoundManager>.I.PlaySound(19, false, false, 1.0f);
        if (money <= 0)
        {
			// A collection of zero or less still plays exactly one coin.
			effectCount = 1;
        }
		// Freezes the counting display until a coin's end callback clears the flag.
		m_isParseChipShow = true;
        StartCoroutine(DropChipEffect(effectCount, collectPos, camera));
    }

    private IEnumerator DropChipEffect(int effectCount, Vector3 collectPos, Camera camera)
    {
        for(int i = 0; i < effectCount;i++)
        {
            var coinEffect = ((GameObject)Instantiate(m_resDropChipEffect)).GetComponent<DropItemEffect>();
            coinEffect.transform.position = collectPos;
            coinEffect.transform.parent = m_effectParent;
            coinEffect.SetWorldCamera(camera);
			coinEffect.SetGuiCamera(m_camera);
            coinEffect.SetGoalPos(m_chipPos);
            coinEffect.SetAnimation(m_chipAnimation);
            if(i == 0)
            {
                coinEffect.soundName = ("339");
            }
            coinEffect.SetEndCallback(val =>
                {
                    // The first coin to finish resumes the counting display.
                    m_isParseChipShow = false;
                }
                , 0);
			// Waits for the end of the frame before throwing, so coins are launched one frame
			// apart.
			yield return new WaitForEndOfFrame();
            coinEffect.ThrowTo();
        }
    }
}
