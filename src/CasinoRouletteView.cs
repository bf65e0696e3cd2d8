/*
 * Drives a 3D roulette wheel and ball. Awake instantiates both models from the asset bundle,
 * indexes the pocket transforms by the numbers in their names, and textures the number pockets.
 * Callers queue numbers with ShowLight and choose a camera with SetCameraNo, then call Play with
 * the winning number. Play lights the queued pockets, re-textures the pockets so that the number
 * layout is shifted by the winner and the camera, and flags Update to restart both animations.
 * Update also pulses the alpha of the lit pockets every frame; HideLights switches them off and
 * clears the queue.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CasinoRouletteView : MonoBehaviour
{
    /// <summary>
    /// Number used for the 00 pocket; the pocket maps store it as the key for any transform named
    /// with "00".
    /// </summary>
    public const int ZERO_ZERO = -1;
    public const string POCKET_COLOR_RED = "red";
    public const string POCKET_COLOR_BLACK = "black";
    public const string POCKET_COLOR_GREEN = "green";

    private GameObject m_bgModel;
    private GameObject m_ballModel;
    private Animator m_bgAnimator;
    private Animator m_ballAnimator;
    [SerializeField]
    private int m_hitPocketNumber;
    [SerializeField]
    private bool m_forcePlay = false;
    [SerializeField]
    private bool m_playing;

    private Shader m_albedoShader;
    // ポケット番号 - ポケットTransform
    private Dictionary<int, Transform> m_numPocketMap = new Dictionary<int, Transform>();
    // ポケットIDポケット番号 - ポケットTransform
    private Dictionary<int, Transform> m_selectingNumPocketMap = new Dictionary<int, Transform>();
    // ポケットID_ポケット番号 - ポケットTransform
    private Dictionary<int, Transform> m_selectingLightPocketMap = new Dictionary<int, Transform>();

    [SerializeField]
    public static float ANIM_SPEED = 0.7f;
    // ポケット番号 - テクスチャ名
    private static Dictionary<int, string> m_pocketColorTexnameMap = new Dictionary<int, string>()
	{
		{ 0, POCKET_COLOR_GREEN },
		{ 32, POCKET_COLOR_RED },
		{ 15, POCKET_COLOR_BLACK },
		{ 19, POCKET_COLOR_RED },
		{  4, POCKET_COLOR_BLACK },
		{ 21, POCKET_COLOR_RED },
		{  2, POCKET_COLOR_BLACK },
		{ 25, POCKET_COLOR_RED },
		{ 17, POCKET_COLOR_BLACK },
		{ 34, POCKET_COLOR_RED },
		{  6, POCKET_COLOR_BLACK },
		{ 27, POCKET_COLOR_RED },
		{ 13, POCKET_COLOR_BLACK },
		{ 36, POCKET_COLOR_RED },
		{ 11, POCKET_COLOR_BLACK },
		{ 30, POCKET_COLOR_RED },
		{  8, POCKET_COLOR_BLACK },
		{ 23, POCKET_COLOR_RED },
		{ 10, POCKET_COLOR_BLACK },
		{  5, POCKET_COLOR_RED },
		{ 24, POCKET_COLOR_BLACK },
		{ 16, POCKET_COLOR_RED },
		{ 33, POCKET_COLOR_BLACK },
		{  1, POCKET_COLOR_RED },
		{ 20, POCKET_COLOR_BLACK },
		{ 14, POCKET_COLOR_RED },
		{ 31, POCKET_COLOR_BLACK },
		{  9, POCKET_COLOR_RED },
		{ 22, POCKET_COLOR_BLACK },
		{ 18, POCKET_COLOR_RED },
		{ 29, POCKET_COLOR_BLACK },
		{  7, POCKET_COLOR_RED },
		{ 28, POCKET_COLOR_BLACK },
		{ 12, POCKET_COLOR_RED },
		{ 35, POCKET_COLOR_BLACK },
		{  3, POCKET_COLOR_RED },
		{ 26, POCKET_COLOR_BLACK },
	};

    /// <summary>
    /// Maps each roulette number to a position from 1 to 37 in the order listed, which
    /// GetEditedPocketId uses for wheel arithmetic.
    /// </summary>
    private Dictionary<int, int> m_pocketNumberMap = new Dictionary<int, int>()
	{
		{  0, 1 },
		{ 32, 2 },
		{ 15, 3 },
		{ 19, 4 },
		{  4, 5 },
		{ 21, 6 },
		{  2, 7 },
		{ 25, 8 },
		{ 17, 9 },
		{ 34, 10 },
		{  6, 11 },
		{ 27, 12 },
		{ 13, 13 },
		{ 36, 14 },
		{ 11, 15 },
		{ 30, 16 },
		{  8, 17 },
		{ 23, 18 },
		{ 10, 19 },
		{  5, 20 },
		{ 24, 21 },
		{ 16, 22 },
		{ 33, 23 },
		{  1, 24 },
		{ 20, 25 },
		{ 14, 26 },
		{ 31, 27 },
		{  9, 28 },
		{ 22, 29 },
		{ 18, 30 },
		{ 29, 31 },
		{  7, 32 },
		{ 28, 33 },
		{ 12, 34 },
		{ 35, 35 },
		{  3, 36 },
		{ 26, 37 },
	};

    /// <summary>
    /// Offset added in GetEditedPocketId, indexed directly by m_cameraNo.
    /// </summary>
    private int[] m_hitPocketOffset = {
		36,	// camNo=1
		26,	// camNo=2
		17,	// camNo=3
		 7,	// camNo=4
		13,	// camNo=5
		21,	// camNo=6
		33,	// camNo=7
		 3,	// camNo=8
		29,	// camNo=9
		10,	// camNo=10
	};

    [SerializeField]
    private float m_lightingAlpha = 0f;
    [SerializeField]
    private float m_lightingAlphaMin = 0.35f;
    [SerializeField]
    private float m_lightingAlphaMax = 0.80f;
    [SerializeField]
    private float m_lightingAlphaSpeed = 0.12f;

    /// <summary>
    /// Used as a set of numbers to light on the next Play; keys and values are the same number.
    /// </summary>
    private Dictionary<int, int> m_showLightNumberMap = new Dictionary<int, int>();
    /// <summary>
    /// UpdateBall activates the entry whose index equals m_cameraNo and hides the rest.
    /// </summary>
    private string[] tamaObjName = new string[] { "tame_A_ALL", "tama_B_ALL", "tama_C_ALL", "tama_D_ALL", "tama_E_ALL", "tama_F_ALL", "tama_G_ALL", "tama_H_ALL", "tama_I_ALL", "tama_J_ALL"};
    private int m_cameraNo;

    private void Awake()
    {
        m_albedoShader = Shader.Find("Custom/Albedo");

        Util.InstantiateGameObject(
            ref m_bgModel,
			Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__Roulette, "RoulettePrefab"),
            this.transform,
            Vector3.zero);

		Renderer[] bgRenderers = m_bgModel.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in bgRenderers)
		{
			// Each shared material is rebound to the shader that Shader.Find returns for the same
			// name. Because the material is shared, the change applies to every renderer using it.
			r.sharedMaterial.shader = Shader.Find(r.sharedMaterial.shader.name);
		}

        Util.InstantiateGameObject(
            ref m_ballModel,
			Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__RouletteBall, "RouletteBallPrefab"),
            this.transform,
            Vector3.zero);
        
		Renderer[] ballRenderers = m_ballModel.GetComponentsInChildren<Renderer>();
		foreach(Renderer r in ballRenderers)
		{
			r.sharedMaterial.shader = Shader.Find(r.sharedMaterial.shader.name);
		}

        // The first Animator found, including on inactive children, is taken as the one to drive;
        // a model without an Animator throws here.
        m_bgAnimator = m_bgModel.GetComponentsInChildren<Animator>(true)[0];
        m_bgAnimator.speed = ANIM_SPEED;
        m_ballAnimator = m_ballModel.GetComponentsInChildren<Animator>(true)[0];
        m_ballAnimator.speed = ANIM_SPEED;

        // ParseBgModel must run before Refresh, because Refresh looks pockets up in the maps it
        // fills.
        ParseBgModel();
        Refresh();
    }

    /// <summary>
    /// OBJデータから必要な情報を取得する.
    /// </summary>
    private void ParseBgModel()
    {
        // ポケット番号入れ替え
        m_numPocketMap.Clear();

		Transform numPocketGroupTransform = null;
		Transform selNumPocketGroupTransform = null;
		Transform lightPocketGroupTransform = null;

		// All three groups must exist in the model; a missing one leaves its variable null, and
		// the childCount access below throws.
		Transform[] trans = m_bgModel.GetComponentsInChildren<Transform>();
		foreach(Transform t in trans)
		{
			if(t.name == "p_num_GP")
			{
				numPocketGroupTransform = t;
				continue;
			}
			if(t.name == "p_sel_GP")
			{
				selNumPocketGroupTransform = t;
				continue;
			}
			if(t.name == "p_light_sel_GP")
			{
				lightPocketGroupTransform = t;
				continue;
			}
		}
		
		{
			int n = numPocketGroupTransform.childCount;
			for(int i = 0; i < n; ++i)
			{
				Transform pocket = numPocketGroupTransform.GetChild(i);
				Regex reg = new Regex("^p_num_");
				// Children whose name lacks the prefix come out unchanged and are skipped. The
				// rest are keyed by the number after the prefix, so "p_num_12" becomes 12.
				string strNum = reg.Replace(pocket.name, string.Empty);
				
				if(strNum == pocket.name)
				{
					continue;
				}
			
				int num = int.Parse(strNum);
				// "00" parses to 0, so it is remapped to ZERO_ZERO to keep it apart from the "0"
				// pocket; a duplicate number makes Add throw.
				if(strNum == "00")
				{
					num = ZERO_ZERO;
				}
				m_numPocketMap.Add(num, pocket);
			}
		}
		
		{
			
			int n = selNumPocketGroupTransform.childCount;
			for(int i = 0; i < n; ++i)
			{
				Transform pocket = selNumPocketGroupTransform.GetChild(i);
				Regex reg = new Regex("^p_sel_");
				string strNum = reg.Replace(pocket.name, string.Empty);
				
				if(strNum == pocket.name)
				{
					continue;
				}
			
				int num = int.Parse(strNum);
				if(strNum == "00")
				{
					num = -1;
				}
				m_selectingNumPocketMap.Add(num, pocket);
			}
		}

        {
            float push = 1.5f;

            int n = lightPocketGroupTransform.childCount;
            for (int i = 0; i < n; ++i)
            {
                Transform pocket = lightPocketGroupTransform.GetChild(i);
                Regex reg = new Regex("^p_light_sel_");
                string strNum = reg.Replace(pocket.name, string.Empty);

                if (strNum == pocket.name)
                {
                    continue;
                }

                int num = int.Parse(strNum);
                if (strNum == "00")
                {
                    num = ZERO_ZERO;
                }
                // 拡大
                pocket.transform.localScale = new Vector3(pocket.localScale.x * push, pocket.localScale.y, pocket.localScale.z * push);
                // 非表示
                pocket.gameObject.SetActive(false);
                
                m_selectingLightPocketMap.Add(num, pocket);
            }
        }
    }

    /// <summary>
    /// 当たり番号が正しい状態かを返す.
    /// </summary>
    private bool AvailablePocketNumber(int number)
    {
        // Accepts -1 (00) through 36.
        return -1 <= number && number <= 36;
    }

    /// <summary>
    /// 当たった番号を保持する.
    /// </summary>
    protected void HitPocketNumber(int hitPocketNumber)
    {
        // A 00 result is stored as 0, and out-of-range numbers leave the previous hit number in
        // place.
        if (hitPocketNumber == ZERO_ZERO)
        {
            hitPocketNumber = 0;
        }

        if (!AvailablePocketNumber(hitPocketNumber))
        {
            return;
        }

        m_hitPocketNumber = hitPocketNumber;
    }

	public static string GetNumberColor(int number)
	{
		// Negative numbers, including 00, report the colour of 0, and numbers above 36 throw
		// KeyNotFoundException.
		if(number < 0)
		{
			number = 0;
		}
		return m_pocketColorTexnameMap[number];
	}

    /// <summary>
    /// パネルTransform名で利用する、パネルIDを編集後の値で返す.
    /// </summary>
    private int GetEditedPocketId(int number)
    {
        if (number < 0)
        {
            number = 0;
        }

        // The result is the number's wheel position relative to the winner, plus the camera
        // offset, wrapped once into 1..37. With hit 0 (position 1) and camera index 0 (offset 36),
        // number 32 (position 2) gives 2-1+36=37, and 26 (position 37) gives 72, which wraps to
        // 35.
        int hitPocketNumber = m_pocketNumberMap[m_hitPocketNumber];
        int offset = m_hitPocketOffset[m_cameraNo];

        int editedPocketId = m_pocketNumberMap[number] - hitPocketNumber + offset;
        if (editedPocketId < 1)
        {
            editedPocketId += m_pocketNumberMap.Count;
        }
        else if (editedPocketId > m_pocketNumberMap.Count)
        {
            editedPocketId -= m_pocketNumberMap.Count;
        }
        return editedPocketId;
    }

    /// <summary>
    /// 表示物データを読み込み直す.
    /// </summary>
    private void Refresh()
    {
        // If m_hitPocketNumber is out of range, the textures are left as they were.
        if (!AvailablePocketNumber(m_hitPocketNumber))
        {
            return;
        }

        int hitPocketNumber = m_pocketNumberMap[m_hitPocketNumber];

		foreach(KeyValuePair<int, int> pair in m_pocketNumberMap)
		{
			int editedPocketId = GetEditedPocketId(pair.Key);

            Transform pocket;
            // Keys come from the model's pocket names, so edited ids with no matching pocket are
            // skipped.
            if (!m_numPocketMap.TryGetValue(editedPocketId, out pocket))
            {
                continue;
            }

            // Renderer.material gives this renderer its own material instance, so the texture
            // change does not spread to other pockets.
            Material mat = pocket.GetComponent<Renderer>().material;
			mat.shader = m_albedoShader;

            int num = pair.Key;
            Texture tex = null;
            string fileTail = "00";
            // The texture suffix is "0" for zero, two digits for positive numbers ("05" for 5) and
            // "00" for 00.
            if (num == 0)
            {
                fileTail = "0";
            }
            else if (num > 0)
            {
                fileTail = num.ToString("00");
            }
			tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Roulette, "ru_number_" + fileTail);
            mat.mainTexture = tex;
			
			Transform selPocket;
			if(!m_selectingNumPocketMap.TryGetValue(editedPocketId, out selPocket))
			{
				continue;
			}
			
			Material selMat = selPocket.GetComponent<Renderer>().material;
			selMat.shader = m_albedoShader;

			num = pair.Key;
			tex = null;
			fileTail = "00";
            if (num == 0)
            {
                fileTail = "0";
            }
            else if (num > 0)
            {
				fileTail = num.ToString("00");
            }
            
		    // テクスチャは色で固定
			tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__Roulette, POCKET_COLOR_BLACK);
			selMat.mainTexture = tex;
		}
    }

    /// <summary>
    /// 再生する.
    /// </summary>
    public void Play(int hitPocketNumber)
    {
        // The hit number must be set before the lights are placed, because GetEditedPocketId reads
        // it. For the same reason, the camera number should be set before Play.
        this.HitPocketNumber(hitPocketNumber);
        
        // [出目]を光らせる.
		foreach(int number in m_showLightNumberMap.Values)
		{
            Transform selLightPocket;
            if (m_selectingLightPocketMap.TryGetValue(GetEditedPocketId(number), out selLightPocket))
            {
                selLightPocket.gameObject.SetActive(true);
            }
        }
        
        // The animation restart is deferred to the next Update through this flag.
        m_forcePlay = true;

        this.Refresh();
    }

    private void Update()
    {
        if (m_forcePlay)
        {
            m_playing = true;
            // Both animators restart "Play" from normalized time 0 on layer 0, so the wheel and
            // ball stay in step.
            m_bgAnimator.Play("Play", 0, 0f);
            m_bgAnimator.speed = ANIM_SPEED;
            m_ballAnimator.Play("Play", 0, 0f);
            m_ballAnimator.speed = ANIM_SPEED;
            m_forcePlay = false;
        }

        UpdateLightingEffects();
    }

    /// <summary>
    /// 指定した番号を強調させる.
    /// </summary>
    public void ShowLight(int number)
    {
        // Duplicate numbers are ignored, and the number is only shown on the next Play.
        if (!m_showLightNumberMap.ContainsKey(number))
        {
            m_showLightNumberMap.Add(number, number);
        }
    }

    /// <summary>
    /// 表示されている強調表示をすべて非表示にさせる.
    /// </summary>
    public void HideLights()
    {
		// Deactivating the lights here also stops UpdateLightingEffects from touching them.
		foreach(Transform lightPocket in m_selectingLightPocketMap.Values)
		{
			lightPocket.gameObject.SetActive(false);
		}
        m_showLightNumberMap.Clear();
    }

    public void UpdateLightingEffects()
    {
        // Alpha moves by speed times deltaTime and flips direction at each bound. Starting from 0,
        // it snaps to 0.35, then rises 0.12 per second to 0.80 in about 3.75 seconds before
        // falling again.
        m_lightingAlpha += Time.deltaTime * m_lightingAlphaSpeed;
        if (m_lightingAlpha < m_lightingAlphaMin)
        {
            m_lightingAlphaSpeed = Mathf.Abs(m_lightingAlphaSpeed);
            m_lightingAlpha = m_lightingAlphaMin;
        }
        else
        {
            if (m_lightingAlpha > m_lightingAlphaMax)
            {
                m_lightingAlphaSpeed = -Mathf.Abs(m_lightingAlphaSpeed);
                m_lightingAlpha = m_lightingAlphaMax;
            }
        }

        foreach (Transform lightPocket in m_selectingLightPocketMap.Values)
        {
            // Only active light pockets are recoloured, and their RGB is kept while just the alpha
            // changes.
            if (!lightPocket.gameObject.activeSelf)
            {
                continue;
            }

            Color iniClr = lightPocket.renderer.material.color;
            Color clr = new Color(iniClr.r, iniClr.g, iniClr.b, m_lightingAlpha);
            lightPocket.renderer.material.color = clr;
        }
    }

    /// <summary>
    /// ポケットに表示するテクスチャを呼び出すカメラの番号をセットする.
    /// </summary>
    public void SetCameraNo(int no)
    {
        m_cameraNo = no;
    }

    /// <summary>
    /// ボールをカメラ番号に合わせて切り替える.
    /// </summary>
    public void UpdateBall()
    {
        Transform root = m_ballModel.transform.FindChild("RouletteBall");
        for (int i = 0;i < tamaObjName.Length; i++)
        {
            Transform target = root.FindChild(tamaObjName[i]);
            // Child names not found under the ball root are skipped.
            if (target != null)
                target.gameObject.SetActive(i == m_cameraNo);
        }
    }
}
