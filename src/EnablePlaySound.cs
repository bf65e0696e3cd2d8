/*
 * Plays a configured sound each time the object is enabled, either once or repeatedly at random
 * intervals until it is disabled. A setter must run before enabling; OnEnable keeps the started
 * coroutine so OnDisable can stop it.
 */
using System.Collections;
using UnityEngine;

//Componentを重複させたくないので、メソッドで対応。

public class EnablePlaySound: MonoBehaviour
{
    int m_soundNo;
    bool m_isRoop;
    IEnumerator m_playSoundEnumerator;

    float m_minRoopTime = 1f;
    float m_maxRoopTime = 3f;

    void OnEnable()
    {
        // A sound number of zero, the default before any setter call, means nothing plays.
        if (0 < m_soundNo)
        {
			m_playSoundEnumerator = _PlaySound();
			StartCoroutine(m_playSoundEnumerator);
        }
    }

    void OnDisable()
    {
        if (m_playSoundEnumerator != null)
        {
            StopCoroutine(m_playSoundEnumerator);
            m_playSoundEnumerator = null;
        }
    }

    IEnumerator _PlaySound()
    {
        if (m_isRoop)
        {
            while (true)
            {
                Singleton<SoundManager>.I.PlaySound(m_soundNo, false, false);
                // Float Random.Range includes both ends, so with the defaults the wait is between
                // 1 and 3 seconds.
                float waitTime = Random.Range(m_minRoopTime, m_maxRoopTime);
                yield return new WaitForSeconds(waitTime);
            }
        }
        else
        {
            Singleton<SoundManager>.I.PlaySound(m_soundNo, false, false);
        }
    }



    public void SetSound(int soundNo)
    {
        // m_isRoop is not cleared here, so after SetSoundRoop this sound still loops.
        m_soundNo = soundNo;
    }

    public void SetSoundRoop(int soundNo, float minRoopTime, float maxRoopTime)
    {
        m_soundNo = soundNo;

        m_isRoop = true;
        m_minRoopTime = minRoopTime;
        m_maxRoopTime = maxRoopTime;
    }
}
