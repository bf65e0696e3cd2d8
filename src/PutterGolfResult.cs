/*
 * Shows one putt result either as a small marker (a cup-in image or a score label) or as a large
 * effect spawned as a child. The large variants play the win sound and hide the small visuals.
 * AnimationOff pins a large cup-in animation at its end. OnDestroy destroys the spawned children
 * and drops the prefab references.
 */
using System.Collections.Generic;
using UnityEngine;

public class PutterGolfResult : MonoBehaviour
{
  [SerializeField]
  private GameObject m_cupinImageGo;
  [SerializeField]
  private UILabel m_scoreLabel;
  [SerializeField]
  private GameObject m_largeCupinPrefab;
  private Animator m_largeCupinAnimator;
  [SerializeField]
  private GameObject m_largeScore50;
  [SerializeField]
  private GameObject m_largeScore30;
  [SerializeField]
  private GameObject m_largeScore10;
  [SerializeField]
  private GameObject m_largeScore0;
  [SerializeField]
  private GameObject m_largeScoreCalled;

  public void SetSmallScore(int score)
  {
    this.m_scoreLabel.text = string.Format("{0}", (object) score);
    this.m_cupinImageGo.SetActive(false);
    this.m_scoreLabel.gameObject.SetActive(true);
  }

  public void SetLargeScore(int score)
  {
    Singleton<SoundManager>.I.PlaySound(SoundId.GOLF_WIN, false, false, 1f);
    // The label text is set here but the label itself is hidden just below, so only the spawned
    // large prefab is visible.
    this.m_scoreLabel.text = string.Format("{0}#", (object) score);
    this.m_cupinImageGo.SetActive(false);
    this.m_scoreLabel.gameObject.SetActive(false);
    GameObject gameObject = (GameObject) null;
    // Only scores 0, 10, 30 and 50 have their own prefab; any other value, such as the 999 the
    // scoreboard posts, falls to m_largeScoreCalled.
    switch (score)
    {
      case 0:
        gameObject = (GameObject) Object.Instantiate((Object) this.m_largeScore0);
        break;
      case 10:
        gameObject = (GameObject) Object.Instantiate((Object) this.m_largeScore10);
        break;
      case 30:
        gameObject = (GameObject) Object.Instantiate((Object) this.m_largeScore30);
        break;
      case 50:
        gameObject = (GameObject) Object.Instantiate((Object) this.m_largeScore50);
        break;
      default:
        gameObject = (GameObject) Object.Instantiate((Object) this.m_largeScoreCalled);
        break;
    }
    gameObject.transform.Initialize(this.transform);
  }

  public void SetSmallCupin()
  {
    this.m_cupinImageGo.SetActive(true);
    this.m_scoreLabel.gameObject.SetActive(false);
  }

  public void SetLargeCupin()
  {
    Singleton<SoundManager>.I.PlaySound(SoundId.GOLF_WIN, false, false, 1f);
    GameObject gameObject = Util.GetInstantiateGameObject(this.m_largeCupinPrefab, (Transform) null, new Vector3?());
    gameObject.transform.Initialize(this.transform);
    // The animator is stored only for a cup-in, so AnimationOff has no effect on score results.
    this.m_largeCupinAnimator = gameObject.GetComponent<Animator>();
    this.m_cupinImageGo.SetActive(false);
    this.m_scoreLabel.gameObject.SetActive(false);
  }

  public void AnimationOff()
  {
    if (!((Object) this.m_largeCupinAnimator != (Object) null))
      return;
    this.m_largeCupinAnimator.speed = 0.0f;
    // Speed 0 plus a jump of layer 0's current state to normalized time 1 holds the animation on
    // its final frame.
    this.m_largeCupinAnimator.Play(0, 0, 1f);
  }

  protected virtual void OnDestroy()
  {
    // Spawned large effects are children of this object, so they are destroyed together with it.
    List<Transform> children = this.transform.GetChildren(true);
    using (List<Transform>.Enumerator enumerator = children.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        Transform current = enumerator.Current;
        Object.Destroy((Object) current.gameObject);
      }
    }
    this.m_largeCupinPrefab = (GameObject) null;
    this.m_largeScore0 = (GameObject) null;
    this.m_largeScore10 = (GameObject) null;
    this.m_largeScore30 = (GameObject) null;
    this.m_largeScore50 = (GameObject) null;
    this.m_largeScoreCalled = (GameObject) null;
  }
}
