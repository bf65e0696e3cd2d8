/// <summary>
/// A UV key animation whose keys come from the shared UVKeyAnimationList, started part way through.
/// </summary>
public class UVKeyAnimationEntity : UVKeyAnimation
{
	/// <summary>
	/// normalizeTime is where in the loop to start, from 0 to 1.
	/// </summary>
	public void Init(UVKeyAnimationList.UVKeyParam param, float normalizeTime)
	{
		m_keys = param.keys;
		m_interval = param.interval;
		m_time = normalizeTime * m_interval * m_keys.Length;
	}
}
