/// <summary>
/// Achievement conditions counted from the friend lists.
/// </summary>
public class InformationSrvCom
{
	public enum CheckPresentType
	{
		FRIEND_LIST = 30,
		BLOG_FOLLOWER_LIST = 31,
	}
}
