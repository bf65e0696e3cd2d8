using UnityEngine;

/// <summary>
/// リリースで書き換える値
/// </summary>
public static class Property
{
	// 2014/02/10 リリース時 ビルド番号 をここで設定するように
	public static string AppVersion					= "1.1.1";						// アプリバージョン

	public static string BundleIdentifier			= "jp.brarovik.casino";			// アプリ名
	public static bool enBinary						= true;							// 海外版フラグ
	public static string enIdentifier				= "jp.brarovik.casino";		// 地域ごとのアプリ名
	public static string DEVELOPMENT_API_URL 		= "http://stg.api.example/";			// APIテストサーバのURL
	public static string PRODUCTION_API_URL 		= "http://stg.api.example/";			// APIリリースサーバのURL
	public static string SAVE_VERSION				= "10011";						// セーブデータバージョン
	/// <summary>
	/// When true, init replaces the save version, language, analytics and debug flags, and the API
	/// address below.
	/// </summary>
	public static bool release						= true;							// リリースフラグ
	public static bool debugPurchase				= false;						// ディベロッパ購入リクエスト
	
	public static SystemLanguage language			= SystemLanguage.Japanese;		// reserved
	public static SystemLanguage targetLanguage		= SystemLanguage.Japanese;		// reserved
	public static int LanguageIndex					= 0;							// 強制言語

	public static bool analytics					= false;						// トラッキングフラグ
	public static bool debugMax						= false;						// 所持金max FREE99999 Credit MAXチョキ
	public static bool debugLog						= true;							// デバッグログ

	
	// Don't edit below.
	public static Vector3 screen					= new Vector3( 480, 800, 0 );

	// API Url
	public static string ApiUrl						= DEVELOPMENT_API_URL;

	/// <summary>
	/// Field initializers run before this body, so ApiUrl already holds the development address
	/// when init replaces it.
	/// </summary>
	static Property() {
		Property.init();
	}

	/**
	 * セーブバージョンを取得
	 * 
	 * @return string セーブバージョン
	 */
	public static string SaveVersion() {
		// Appends an underscore, e.g. "10011" gives "10011_"; a release build gives "9999_".
		return SAVE_VERSION + "_";
	}

	/**
	 * 初期化
	 * 本番処理以外で必要な値をここに
	 */
	public static void init() {
		if( release ) {
			SAVE_VERSION = "9999";
			language = Application.systemLanguage;
			LanguageIndex = 0;
			analytics = true;
			debugMax = false;
			debugLog = false;
			
			// API URL
			ApiUrl = PRODUCTION_API_URL;

			// 海外用バイナリの場合
			if (enBinary) {
				BundleIdentifier = enIdentifier;
			}
		}
	}

}
