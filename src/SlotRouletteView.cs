/*
 * Runs a multi-round roulette bonus on top of a slot view: Show resets the labels and builds the
 * first board, _Show fades and zooms the wheel, and each round's intro enables the spin button. A
 * tap on that button runs _PlayRound, which spins and stops the frame on a slice holding the
 * server-chosen chip value, then either rebuilds the board for the next round or shows the total
 * and fires the completion callback. m_RoundIndex, m_SlotResult and m_IsPlaying are shared by
 * these coroutines and carry state from one round to the next. Effects are placed over the wheel's
 * centre on one of three stacked cameras.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class SlotRouletteView : SlotRegularAbstractView
{
    private enum EffectType
    {
        None,
        BackGround,
        Button,
        ButtonImpact,
        Change_2,
        Change_3,
        Change_4,
        Atari_Low,
        Atari_Middle,
        Atari_High,
        Atari_Gokou,
        Atari_Waku,
        KaitenForward,
    }

    [Serializable]
    private class EffectPrefab : GameObjectPrefab<EffectType>
    {
    }

    /// <summary>
    /// Both formats get the round number starting at 1, so round index 0 loads "round 1" and
    /// "slot_roulette_kaiten_1".
    /// </summary>
    private const string ROUND_ASSET_NAME_FMT = "round {0}";
    private const string ROTATE_ASSET_NAME_FMT = "slot_roulette_kaiten_{0}";

    #region SERIALIZE

    [SerializeField]
    private Camera m_BgCamera2d = null;

    [SerializeField]
    private Camera m_NguiCamera2d = null;

    [SerializeField]
    private Camera m_OwCamera2d = null;

    [SerializeField]
    private Transform m_FrameTrans = null;

    [Serializable]
    private class RateData
    {
        public long Chips;
        public Transform ParentTrans;

        private UILabel m_CachedChipsLabel = null;
        private UI2DSprite m_CachedImageSprite = null;

        /// <summary>
        /// The parent's local z rotation fixes where this slice sits on the wheel; _Spin uses it to
        /// compute the stop angle.
        /// </summary>
        public Transform RotateTrans
        {
            get
            {
                return ParentTrans.parent;
            }
        }

        /// <summary>
        /// Found lazily among the piece instantiated under ParentTrans in Start. A null result is
        /// not cached, so the lookup is retried on the next access.
        /// </summary>
        public UI2DSprite ImageSprite
        {
            get
            {
                if (m_CachedImageSprite == null)
                {
                    m_CachedImageSprite = ParentTrans.GetComponentInChildren<UI2DSprite>();
                }
                return m_CachedImageSprite;
            }
        }

        public UILabel ChipsLabel
        {
            get
            {
                if (m_CachedChipsLabel == null)
                {
                    m_CachedChipsLabel = ParentTrans.GetComponentInChildren<UILabel>();
                }
                return m_CachedChipsLabel;
            }
        }
    }

    [SerializeField]
    private List<RateData> m_RateDataList = null;

    [Serializable]
    private class RoundData
    {
        public float Time;
        public float BaseSpeed;
        public AnimationCurve SpeedCurve;
        public UILabel ResultLabel;
        public EffectType ChangeEffectType;
    }

    [SerializeField]
    private List<RoundData> m_RoundDataList;

    [SerializeField]
    private GameObject m_SpinButton;

    [Serializable]
    private class TotalChipResult
    {
        public GameObject Root;
        public UILabel TotalChipsLabel;
    }

    [SerializeField]
    private TotalChipResult m_TotalChipResult = null;

    [SerializeField]
    private List<EffectPrefab> m_EffectPrefabs = null;
    /// <summary>
    /// Built from m_EffectPrefabs in Start; every EffectType lookup goes through it.
    /// </summary>
    private GameObjectMapping<EffectType, EffectPrefab> m_EffectMapping = null;

    [SerializeField]
    private GameObject m_RoulettePiecePrefab;

    #endregion

    /// <summary>
    /// Index of the round being played; _Spin advances it after each stop, and it also indexes
    /// RouletteBoards and RouletteResults.
    /// </summary>
    private int m_RoundIndex;
    private SlotResult m_SlotResult;
    private Action m_OnSpinComplete;
    /// <summary>
    /// Set for the whole of _PlayRound so repeated Spin calls cannot start overlapping spins.
    /// </summary>
    private bool m_IsPlaying;

    private Transform SlotRouletteTrans
    {
        get
        {
            return m_FrameTrans.parent.parent;
        }
    }

    private Transform UiParent
    {
        get
        {
            return m_NguiCamera2d.transform.parent;
        }
    }

    private Transform BackgroundParent
    {
        get
        {
            return m_BgCamera2d.transform.parent;
        }
    }

    private Transform OverwrapParent
    {
        get
        {
            return m_OwCamera2d.transform.parent;
        }
    }

    void Start()
    {
        // Stacks the cameras as background, then NGUI one step above, then the overlay two steps
        // above, which decides which effects draw over the wheel.
        m_BgCamera2d.depth = CustomCameraDepth.SlotRouletteViewDepth;
        m_NguiCamera2d.depth = CustomCameraDepth.SlotRouletteViewDepth + 1.0f;
        m_OwCamera2d.depth = CustomCameraDepth.SlotRouletteViewDepth + 2.0f;

        m_EffectMapping = new GameObjectMapping<EffectType, EffectPrefab>(m_EffectPrefabs);
        m_EffectMapping.Show(EffectType.BackGround, BackgroundParent, Vector3.one, Vector3.zero);

        // One roulette piece per slice; RateData's cached label and sprite lookups find their
        // components in these instances.
        foreach (var rateData in m_RateDataList)
        {
            var go = Util.GetInstantiateGameObject(m_RoulettePiecePrefab, rateData.ParentTrans);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
        }

        Init();
        gameObject.SetActive(false);
    }

    void Init()
    {
        m_TotalChipResult.Root.SetActive(false);

        foreach (var roundData in m_RoundDataList)
        {
            roundData.ResultLabel.text = "---";
        }

        EnableSpinButton(false);
    }

    void SetResult(long win)
    {
        m_TotalChipResult.TotalChipsLabel.text = Util.FormatNumber(win);
    }

    /// <summary>
    /// Ignored while the view is already open. The total label is filled now but its root stays
    /// hidden until every round has been played.
    /// </summary>
    public override void Show(long bet, SlotResult slotResult, Action onShowComplete, Action onRegularComplete)
    {
        if (!IsOpen())
        {
            Init();

            m_RoundIndex = 0;
            m_SlotResult = slotResult;
            m_OnSpinComplete = onRegularComplete;

            SetResult(m_SlotResult.winChip);

            Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_10_SL_Show);

            gameObject.SetActive(true);
            StartCoroutine(_Show(onShowComplete));
        }
    }

    private IEnumerator _Show(Action onShowComplete)
    {
        var rouletteTrans = SlotRouletteTrans;
        rouletteTrans.localScale = Vector3.one;

        // Starting pose for the fade animation; ZoomRoulette later animates from this y.
        rouletteTrans.localPosition = new Vector3(100.0f, -50.0f);

        rouletteTrans.gameObject.SetActive(true);
        var fadeAnimator = rouletteTrans.GetComponent<Animator>();
        fadeAnimator.enabled = true;

        ThumbnailFromSlot(m_NguiCamera2d);

        CreateSpinRoulette(0);

        // The animator gets 2 seconds to play its fade before it is disabled so the zoom tween can
        // drive the transform.
        yield return new WaitForSeconds(2.0f);

        fadeAnimator.enabled = false;

        ZoomRoulette(() =>
        {
            StartCoroutine(_PlayRoundStart(m_RoundIndex));
        });

        // Invoked as soon as the zoom starts, not when it finishes; the first round intro waits
        // for the tween's own callback.
        if (onShowComplete != null)
        {
            onShowComplete();
        }
    }

    private void ZoomRoulette(Action onComplete)
    {
        var wrapTrans = SlotRouletteTrans;

        // The smallest axis is the starting uniform scale. Example: scale 1 on a non-iPhone aspect
        // tweens to 1.4 while y goes from -50 to -110 over 0.5 seconds; z scale is pinned to 1.
        var fromScale = Mathf.Min(new float[] { wrapTrans.localScale.x, wrapTrans.localScale.y, wrapTrans.localScale.z });
        var toScale = fromScale * (Aspect.screenAspect == Aspect.Kind.IPHONE ? 1.6f : 1.4f);

        var fromY = wrapTrans.localPosition.y;
        var toY = -110.0f;

        Action<float> action = (float value) =>
        {
            var currentScale = fromScale + (toScale - fromScale) * value;
            wrapTrans.localScale = new Vector3(currentScale, currentScale, 1.0f);

            var currentY = fromY + (toY - fromY) * value;
            wrapTrans.localPosition = new Vector3(wrapTrans.localPosition.x, currentY, wrapTrans.localPosition.z);
        };

        Util.TweenValueToWithParam(wrapTrans.gameObject, 0.0f, 1.0f, 0.5F, action, onComplete);
    }

    public override void Hide()
    {
        ThumbnailToSlot();

        gameObject.SetActive(false);
    }

    private void CreateSpinRoulette(int roundIndex)
    {
        // List.Sort reorders the board in place, so LoadRateSprite receives ascending values. Only
        // the shuffled order is assigned to slices, and slice i gets list[i], so the board needs
        // at least as many values as it is assigned to slices.
        var innerBoard = m_SlotResult.RouletteBoards[roundIndex];

        innerBoard.Sort();
        var list = Util.ShuffleList(innerBoard);

        for (int i = 0; i < list.Count; i++)
        {
            var chips = list[i];
            var rate = m_RateDataList[i];

            rate.Chips = chips;
            rate.ChipsLabel.text = chips.ToString();
            // Zero-chip slices hide their number and show the end sprite instead.
            rate.ChipsLabel.gameObject.SetActive(0L < chips);
            rate.ImageSprite.sprite2D = LoadRateSprite(innerBoard, chips);
        }
    }

    /// <summary>
    /// The board is swapped halfway through the change effect so the new values appear while it
    /// covers the wheel. The effect is removed 1 second later.
    /// </summary>
    private IEnumerator CreateSpinRouletteWithEffect(int roundIndex)
    {
        var round = m_RoundDataList[roundIndex];
        ShowEffectToCenterRoulette(round.ChangeEffectType, OverwrapParent, m_OwCamera2d);

        yield return new WaitForSeconds(1.0f);

        CreateSpinRoulette(roundIndex);
        Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_12_SL_RouletteArange);

        yield return new WaitForSeconds(1.0f);

        m_EffectMapping.Destroy(round.ChangeEffectType);
    }

    /// <summary>
    /// The top value gets the rainbow sprite and values of zero or less get the end sprite. The
    /// rest pick one of five colours by their position in the sorted list. Example: with 8 values,
    /// index 3 gives 3/8 = 0.375; scanning down from the 0.8 band, 0.2 is the first band it
    /// reaches, so the sprite is emerald. Repeated values take the position of their first match.
    /// </summary>
    private Sprite LoadRateSprite(List<long> sortedList, long chips)
    {
        string spriteName = "wheel_end";
        if (chips == sortedList[sortedList.Count - 1])
        {
            spriteName = "wheel_rainbow";
        }
        else if (0 < chips)
        {
            string[] colors = new string[]
            {
                "wheel_blue",
                "wheel_emerald",
                "wheel_yellow",
                "wheel_green",
                "wheel_red",
            };

            int index = sortedList.IndexOf(chips);
            float value = (float)index / sortedList.Count;
            float range = 1.0f / colors.Length;

            for (int i = colors.Length - 1; 0 <= i; i--)
            {
                if (range * i <= value)
                {
                    spriteName = colors[i];
                    break;
                }
            }
        }

        var sprite = Singleton<AssetBundleManager>.I.Get<Sprite>(m_spritesAssetBundleLabel, string.Format("slot_roulette_{0}", spriteName), true);
        if (sprite == null) return null;

        return sprite;
    }

    public void Spin()
    {
        if (!m_IsPlaying)
        {
            StartCoroutine(_PlayRound());
        }
    }

    /// <summary>
    /// Intro for a round: the round banner, a start sound after 0.5 seconds, then after 2 more
    /// seconds the button is enabled and the banner destroyed.
    /// </summary>
    private IEnumerator _PlayRoundStart(int roundIndex)
    {
        var round = m_RoundDataList[roundIndex];

        var roundGo = ShowRoundEffect(roundIndex);

        yield return new WaitForSeconds(0.5f);
        Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_11_SL_RouletteStart);

        yield return new WaitForSeconds(2.0f);

        EnableSpinButton(true);

        UnityEngine.Object.Destroy(roundGo);
    }

    private IEnumerator _PlayRound()
    {
        m_IsPlaying = true;
        var results = m_SlotResult.RouletteResults;
        // _Spin increments m_RoundIndex before returning, so every check after this line refers to
        // the next round.
        yield return StartCoroutine(_Spin(m_RoundIndex, results[m_RoundIndex]));

        if (m_RoundIndex < results.Count)
        {
            // True when the round about to start is the last configured one, so the final music
            // begins before it.
            if (m_RoundIndex == m_RoundDataList.Count - 1)
            {
                Singleton<SoundManager>.I.PlayBgm(m_SlotCtrl.GetFinalBgmId(), false, 1.8f);
            }

            yield return StartCoroutine(CreateSpinRouletteWithEffect(m_RoundIndex));
            // Started without waiting; m_IsPlaying clears right away, but the button only comes
            // back when this intro enables it.
            StartCoroutine(_PlayRoundStart(m_RoundIndex));
        }
        else
        {
            if (m_OnSpinComplete != null)
            {
                m_TotalChipResult.Root.SetActive(true);

                // Adds the gap between the result's chip total and the player's current chips,
                // animated over 0.7 seconds.
                m_UiPlayer.AddChip(m_SlotResult.chips - m_UiPlayer.Chip, 0.7F);

                Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_22_SL_Total);

                Util.PlayAnimation(m_TotalChipResult.Root.animation);

                yield return new WaitForSeconds(3.0f);

                m_OnSpinComplete();
            }
        }

        m_IsPlaying = false;
    }

    /// <summary>
    /// Two phases. First the frame is driven backwards along the speed curve for round.Time
    /// seconds. Then it keeps turning at the last curve speed until it crosses a random angle
    /// inside the target slice.
    /// </summary>
    private IEnumerator _Spin(int roundIndex, long chips)
    {
        var round = m_RoundDataList[roundIndex];

        var rotateGo = ShowRotateEffect(roundIndex);

        ShowEffectToCenterRoulette(EffectType.KaitenForward, OverwrapParent, m_OwCamera2d);

        float time = 0.0f;
        float speed = 0.0f;
        var curve = round.SpeedCurve;

        while (time < round.Time)
        {
            float perTime = time / round.Time;
            speed = round.BaseSpeed * curve.Evaluate(perTime);

            float beforeAngleZ = m_FrameTrans.localEulerAngles.z;

            m_FrameTrans.localEulerAngles = new Vector3(0.0f, 0.0f, beforeAngleZ - Time.deltaTime * speed);
            KachiKachiSound(beforeAngleZ, m_FrameTrans.localEulerAngles.z);

            yield return null;
            time += Time.deltaTime;
        }

        var stopRate = m_RateDataList[0];
        // The slice is chosen at random among those holding the won value; if none hold it, slice
        // 0 is used.
        var rates = m_RateDataList.FindAll(x => x.Chips == chips);
        if (rates != null && 0 < rates.Count)
        {
            var randomIndex = UnityEngine.Random.Range(0, rates.Count);
            stopRate = rates[randomIndex];
        }

        // Example with 8 slices and a target rotated 90 degrees: perAngle 45 and threshold 4.5, so
        // the stop angle falls between 229.5 and 265.5, keeping 10% of a slice clear of each edge.
        float perAngle = 360.0f / m_RateDataList.Count;
        float threshold = perAngle * 0.1f;
        float maxAngleZ = 360.0f - stopRate.RotateTrans.localEulerAngles.z - threshold;
        float minAngleZ = 360.0f - perAngle - stopRate.RotateTrans.localEulerAngles.z + threshold;
        float stopAngleZ = UnityEngine.Random.Range(minAngleZ, maxAngleZ);
        float afterAngleZ = m_FrameTrans.localEulerAngles.z;

        // localEulerAngles.z is read back within 0..360, so decreasing it wraps from 0 up to near
        // 360. The loop runs until the frame is at or below the stop angle and inside the slice
        // range.
        while (stopAngleZ < afterAngleZ || afterAngleZ < minAngleZ || maxAngleZ < afterAngleZ)
        {
            var deltaAngleZ = Time.deltaTime * speed;

            float beforeAngleZ = m_FrameTrans.localEulerAngles.z;

            m_FrameTrans.localEulerAngles = new Vector3(0.0f, 0.0f, beforeAngleZ - deltaAngleZ);
            afterAngleZ = m_FrameTrans.localEulerAngles.z;
            KachiKachiSound(beforeAngleZ, afterAngleZ);

            // When a frame step jumps past the stop angle, the frame snaps onto it instead of
            // overshooting.
            if (afterAngleZ < stopAngleZ && stopAngleZ < beforeAngleZ)
            {
                m_FrameTrans.localEulerAngles = new Vector3(0.0f, 0.0f, stopAngleZ);
                break;
            }
            yield return null;
        }

        UnityEngine.Object.Destroy(rotateGo);
        m_EffectMapping.Destroy(EffectType.KaitenForward);

        // Shake strength scales with slice width; for 8 slices it is 3 degrees.
        ShakeObject(m_FrameTrans.gameObject, perAngle / 15.0f);

        yield return new WaitForSeconds(0.5f);

        round.ResultLabel.text = GetResultText(chips);

        if (0 < chips)
        {
            ShowAtariWaku(stopRate);

            var rateEffectType = ShowAtariEffectByRate(chips);

            yield return new WaitForSeconds(3.0f);

            // Gokou is destroyed even when only a lower tier was shown.
            m_EffectMapping.Destroy(rateEffectType);

            m_EffectMapping.Destroy(EffectType.Atari_Waku);
            m_EffectMapping.Destroy(EffectType.Atari_Gokou);
        }
        else
        {
            yield return new WaitForSeconds(2.0f);
        }

        ++m_RoundIndex;
    }

    /// <summary>
    /// Plays a tick each time the angle enters a different slice band. Example with 8 slices: going
    /// from 46 to 44 degrees moves from band 1 to band 0 and plays once.
    /// </summary>
    private void KachiKachiSound(float beforeAngleZ, float afterAngleZ)
    {
        var perAngle = 360.0f / m_RateDataList.Count;
        int beforeIndex = Mathf.FloorToInt(Mathf.Abs(beforeAngleZ) / perAngle);
        int afterIndex = Mathf.FloorToInt(Mathf.Abs(afterAngleZ) / perAngle);

        if (beforeIndex != afterIndex)
        {
            Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_02);
        }
    }

    /// <summary>
    /// Places the highlight frame over the chosen slice inside its rotating parent so it matches
    /// the slice's position and layer. Its render queue is one above the slice sprite's material so
    /// it draws on top.
    /// </summary>
    private void ShowAtariWaku(RateData rateData)
    {
        var go = m_EffectMapping.Get(EffectType.Atari_Waku, rateData.RotateTrans, Vector3.one,
            rateData.ParentTrans.localPosition, rateData.ParentTrans.localRotation, rateData.ParentTrans.gameObject.layer);

        var dynamicMaterial = rateData.ImageSprite.drawCall.dynamicMaterial ??
            rateData.ImageSprite.drawCall.baseMaterial;

        var renderQueue = go.GetOrAddComponent<MaterialRenderQueue>();
        renderQueue.SetRenderQueue(dynamicMaterial.renderQueue + 1);

        go.SetActive(true);
    }

    /// <summary>
    /// Tiers by chip value: 8 and up is high and also adds Gokou on the background camera, 5 to 7
    /// is middle, anything lower is low. The tier is returned so the caller can remove it.
    /// </summary>
    private EffectType ShowAtariEffectByRate(long rate)
    {
        var effectType = EffectType.Atari_Low;

        if (8 <= rate)
        {
            effectType = EffectType.Atari_High;
            ShowEffectToCenterRoulette(EffectType.Atari_Gokou, BackgroundParent, m_BgCamera2d);
        }
        else if (5 <= rate)
        {
            effectType = EffectType.Atari_Middle;
        }

        Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_15_SL_Atari);

        ShowEffectToCenterRoulette(effectType, OverwrapParent, m_OwCamera2d);

        return effectType;
    }

    private string GetResultText(long chips)
    {
        return 0 < chips ? chips.ToString() : "END";
    }

    private void ShakeObject(GameObject go, float amount, float time = 0.5f)
    {
        Singleton<SoundManager>.I.PlaySound((int)SoundId.SE01_Shake);

        iTween.ShakeRotation(go, iTween.Hash(
            "z", amount,
            "time", time));
    }

    /// <summary>
    /// hitButton is read before the press-time raycast, so the Spin case runs on a later release
    /// while the raycast's hit button is still set.
    /// </summary>
    public override void HandleTouchEvent()
    {
        var button = Singleton<ButtonManager>.I.hitButton;

        if (Input.GetMouseButtonDown(0) && button == null)
        {
            Singleton<ButtonManager>.I.Raycast(Input.mousePosition, m_NguiCamera2d);
        }

        if (Input.GetMouseButtonUp(0) && button != null)
        {
            switch (button.btnName)
            {
                // Hiding the button right after Spin keeps it from being pressed again until the
                // next round intro enables it.
                case "Spin":
                Singleton<SoundManager>.I.PlaySound((int)SoundId.SE03_13_SL_SpinPush);
                Spin();
                EnableSpinButton(false);

                ShowEffectToCenterRoulette(EffectType.ButtonImpact, OverwrapParent, m_OwCamera2d);

                break;
            }
        }
    }

    private void EnableSpinButton(bool enable)
    {
        // Only acts on a real state change, so the button effect is neither shown twice nor hidden
        // when already hidden.
        if (m_SpinButton.activeSelf != enable)
        {
            m_SpinButton.SetActive(enable);

            if (enable)
            {
                ShowEffectToCenterRoulette(EffectType.Button, OverwrapParent, m_OwCamera2d);
            }
            else
            {
                m_EffectMapping.Hide(EffectType.Button);
            }
        }
    }

    /// <summary>
    /// Projects the frame's world position to the screen through the NGUI camera, then back into
    /// the given camera's space, so the effect sits over the wheel's centre even on another camera.
    /// The x and y offsets are added to the local position, but the local z is replaced by zOffset.
    /// </summary>
    private void ShowEffectToCenterRoulette(GameObject go, Transform parent, Camera camera, float xOffset = 0.0f, float yOffset = 0.0f, float zOffset = 0.0f)
    {
        var nguiScreen = m_NguiCamera2d.WorldToScreenPoint(m_FrameTrans.position);
        var screen = camera.ScreenToWorldPoint(nguiScreen);

        var trans = go.transform;
        trans.parent = parent;
        trans.position = screen;
        trans.localPosition = new Vector3(trans.localPosition.x + xOffset, trans.localPosition.y + yOffset, zOffset);

        go.SetActive(true);
    }

    /// <summary>
    /// The caller owns the returned instance; _Spin destroys it once the wheel stops.
    /// </summary>
    private GameObject ShowRotateEffect(int roundIndex)
    {
        var asset = Singleton<AssetBundleManager>.I.Get<GameObject>(
            AssetBundleLabel.Effects__Casino__OnlineSlot2__Rotate,
            string.Format(ROTATE_ASSET_NAME_FMT, roundIndex + 1));

        var go = Util.GetInstantiateGameObject(asset);
        Util.RefreshShader(go);

        ShowEffectToCenterRoulette(go, BackgroundParent, m_BgCamera2d);

        return go;
    }

    private GameObject ShowRoundEffect(int roundIndex)
    {
        var asset = Singleton<AssetBundleManager>.I.Get<GameObject>(
            AssetBundleLabel.Effects__Casino__OnlineSlot2__RoundV46,
            string.Format(ROUND_ASSET_NAME_FMT, roundIndex + 1));

        var go = Util.GetInstantiateGameObject(asset);
        Util.RefreshShader(go);

        // Shifted 60 units up from the centre. _PlayRoundStart destroys the instance after its
        // intro.
        ShowEffectToCenterRoulette(go, OverwrapParent, m_OwCamera2d, 0.0f, 60.0f);

        return go;
    }

    /// <summary>
    /// Takes the mapped instance for the type, which the callers later hide or destroy through
    /// m_EffectMapping.
    /// </summary>
    private void ShowEffectToCenterRoulette(EffectType type, Transform parent, Camera camera, float xOffset = 0.0f, float yOffset = 0.0f, float zOffset = 0.0f)
    {
        var go = m_EffectMapping.Get(type);

        ShowEffectToCenterRoulette(go, parent, camera, xOffset, yOffset, zOffset);
    }

    /// <summary>
    /// Releases the prefab references and disposes the effect mapping, which is only non-null once
    /// Start has run.
    /// </summary>
    protected override void OnDestroy()
    {
        m_RoulettePiecePrefab = null;

        if (m_EffectPrefabs != null)
        {
            m_EffectPrefabs.Clear();
        }

        if (m_EffectMapping != null)
        {
            m_EffectMapping.Dispose();
        }
    }
}
