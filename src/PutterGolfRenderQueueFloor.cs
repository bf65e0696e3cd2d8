/*
 * Reports out-of-bounds to the controller whenever an object whose name contains "ball" collides
 * with this floor.
 */
using UnityEngine;

public class PutterGolfRenderQueueFloor : MonoBehaviour
{
  public OnlinePutterGolfController m_ctl;

  private void Start()
  {
  }

  private void Update()
  {
  }

  private void OnCollisionEnter(Collision collision)
  {
    if (!collision.gameObject.name.Contains("ball"))
      return;
    m_ctl.SetOB();
  }
}
