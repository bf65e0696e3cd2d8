using System;

/// <summary>
/// Sound effect tags by id, set on a SoundHelper.
/// </summary>
[Serializable]
public class SoundTagList
{
}
