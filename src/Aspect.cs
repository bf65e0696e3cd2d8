using UnityEngine;


/// <summary>
/// アスペクト関連のコード.
/// </summary>
public class Aspect
{
	/// <summary>
	/// 画面の比率.
	/// </summary>
	public enum Kind
	{
		IPAD	= 0, // iPad, iPad Mini.
		IPHONE	= 1, // iPhone, iPhone5, iPhone5s.
	}

	/// <summary>
	/// コンテンツの横幅.
	/// </summary>
	public const int CONTENT_WIDTH = 1136;

	/// <summary>
	/// コンテンツの縦幅.
	/// </summary>
	public const int CONTENT_HEIGHT = 640;
	public const int CONTENT_HEIGHT_IPAD = 740;

	/// <summary>
	/// 現在の画面の比率を取得する.
	/// </summary>
	public static Kind screenAspect
	{
		get
		{
			// Outside play mode, the editor always gets the wide layout.
			if (Application.isPlaying == false)	// プレイ中ではない時.
			{	// iPhoneにしておく.
				return Kind.IPHONE;
			}
			float aspect	= (float)Screen.width / (float)Screen.height;
			
			// Example: 1024x768 gives 1.33, so IPAD. 1136x640 gives 1.775, so IPHONE. Exactly 1.5
			// counts as IPHONE.
			if(aspect < 1.5f)
			{				// iPadにする.
				return Kind.IPAD;
			}
			// iPhoneにする.
			return Kind.IPHONE;
		}
	}

	/// <summary>
	/// Tall screens get 740 instead of 640, keeping the same 1136 content width.
	/// </summary>
	public static int contentHeight {
		get {
			switch( screenAspect ){
			case Kind.IPAD:		return CONTENT_HEIGHT_IPAD;
			case Kind.IPHONE:	return CONTENT_HEIGHT;
			default:			return CONTENT_HEIGHT;
			}
		}
	}
};
