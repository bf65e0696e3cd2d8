/// <summary>
/// Codes are grouped by leading digit: 1xxx app flow, 2xxx user state, 1xxxxx response, 2xxxxx
/// HTTP, 3xxxxx asset bundle, 4xxxxx server, 5xxxxx key.
/// </summary>
public enum NetworkErrorCode
{
  // 共通エラー
  None = 0,                       // エラーなし
  ERR_RESPONSE_INVALID = 100001,  // レスポンスが NULL または 空文字列
  ERR_HTTP = 200001,              // WWW.error の NULL 以外(WWW.isError は使用しない)
  ERR_TIMEOUT = 200002,           // タイムアウト

  ERR_ASSETBUNDLE_DOWNLOAD_FAILED = 300001,            // アセットバンドルのダウンロードに失敗した
  ERR_ASSETBUNDLE_DOWNLOAD_TIMEOUT = 300002,           // アセットバンドルのダウンロードがタイムアウトした
  ERR_ASSETBUNDLE_BUNDLE_NAME_INVALID = 300003, // アセットバンドルの名称が不正
  /// <summary>
  /// 300004 is unused, so the bundle codes are not contiguous.
  /// </summary>
  ERR_ASSETBUNDLE_BUNDLE_PATH_NOT_FOUND = 300005, // アセットバンドルが見つからない
  ERR_ASSETBUNDLE_RESOURCE_PATH_NOT_FOUND = 300006,    // ResourceImage が見つからない
  ERR_ASSETBUNDLE_LOAD_FAILD = 300007, // アセットバンドルの名前の指定が不正である等、バンドルの読込がキャンセルされた
  ERR_ASSETBUNDLE_LOAD_EXCEPTION = 300008, // アセットバンドル読み込み中の例外発生
  ERR_ASSETBUNDLE_DOWNLOAD_PRE_VERSION_NOT_UNLOAD = 300009,    //< ダウンロード中、古いバージョンのUnloadが終了できなかった
  ERR_ASSETBUNDLE_LOAD_PRE_VERSION_NOT_UNLOAD = 300010,        //< ロード中、古いバージョンのUnloadが終了できなかった
  ERR_ASSETBUNDLE_LOAD_ALL_FAILD = 300011,             //< 全部のロードがフェイルーシている（ダウンロード失敗を受けて、ローカルから独自のパーシャルを読もうとしたが、無い場合等）。
  ERR_ASSETBUNDLE_LOAD_REQUEST_INVALID = 300012, //<アセットバンドルの読み込みリクエストが不正  >   //本番バージョンでは Resourcesを読んでいた。
  ERR_ASSETBUNDLE_LOAD_REQUEST_ASSET_INVALID = 300013, //<アセットバンドルからのアセットの取り出しが不正> 　　//本番バージョンでは ResourcesImage を発見できなかったた不正だった。
  ERR_ASSETBUNDLE_BUNDLE_REF_INVALID = 300014, //バンドルの参照カウンタが負になっている。多重Unloadした場合に起こる。

  ERR_ASSETBUNDLE_DOWNLOAD_BUNDLE_INVALID = 300015,  // バンドルをダウンロードした際、ダウンロードしたバンドル名が指定のバンドル名と異なる

  ERR_ASSETBUNDLE_STORAGE_BUNDLE_INVALID = 300016,   // ストレージにあるバンドルの名前と、マニュフェストバンドルの名前が不一致 
  ERR_ASSETBUNDLE_CHECKSUM = 300017, // チェックサム（MD5)の内容が不正 

  /// <summary>
  /// Used when the response's status field is anything other than ok.
  /// </summary>
  ERR_SERVER = 400001,            // サーバ側でエラー発生（レスポンス内容のstatusがok以外）
  ERR_INVALID_KEY_MY = 500001,    // 登録されていないkey_myで呼び出されたエラー
  /// <summary>
  /// The 1xxx and 2xxx codes are shorter than the transport codes above, so ordering by value does
  /// not follow declaration order.
  /// </summary>
  ERR_UNKNOWN = 1001,             // 不明なエラー
  ERR_MAINTENANCE = 1002,             // メンテナンス中
  ERR_APP_UPDATE_FORCE = 1003,        // アプリ強制アップデート
  ERR_APP_UPDATE = 1004,              // アプリアップデート
  ERR_APP_NOTICE = 1005,
  ERR_APP_RET_CASINO = 1006,
  ERR_APP_RET_TITLE = 1007,
  ERR_BAN_USER = 2001,                // BANされたユーザー
  ERR_RESIGNED_USER = 2002,           // 退会済みのユーザー
}
