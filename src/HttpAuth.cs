/*
 * Wraps the HTTP singleton for an authenticated server. Outgoing key/value data is packed into
 * JSON, encrypted and sent with token and language headers. Each response is decrypted,
 * decompressed, checked against its signature and parsed before the caller's success callback
 * runs. Along the way it stores the pass token and user hash in PlayerPrefs and keeps the highest
 * server version seen, with its manifest hash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using MiniJSON;

/// <summary>
/// 認証が必要なHTTPサーバーとやり取りするためのもの
/// </summary>
public class HttpAuth : Singleton<HttpAuth>
{
	// ログインパスワード保存変数
	private const string PlayerPrefNamePT = "AUTH_PT";

	/// <summary>
	/// Only ever raised, in ParseServerVersion, and starts at 0 unless set in the inspector.
	/// </summary>
	[SerializeField]
	private int m_serverVersion;

	[SerializeField]
	private uint m_manifestHash;

	public int serverVersion
	{	
		get { return m_serverVersion; }
	}
	public uint manifestHash
	{	
		get { return m_manifestHash; }
	}

	[SerializeField]
	private string m_pt;

	public string pt
	{ 
		get { return m_pt; }
	}

	public bool HasPt()
	{
		return !String.IsNullOrEmpty(m_pt);
	}

    /// <summary>
    /// Clears the in-memory token only. The PlayerPrefs entry stays, so a later LoadPt would bring
    /// it back.
    /// </summary>
    public void ClearPt()
    {
        m_pt = null;
    }

	/// <summary>
	/// パスワード(Pass Token)をプレイヤーULの保存データから読み込む
	/// </summary>
	/// <remarks>
	/// ゲーム開始直後しか読み込まないこと
	/// </remarks>
	public bool LoadPt()
	{
		// With no saved key, the current m_pt is left unchanged.
		if (!PlayerPrefs.HasKey(PlayerPrefNamePT))
		{
			return false;
		}
		m_pt = PlayerPrefs.GetString(PlayerPrefNamePT);
		return true;
	}


	[SerializeField]
	private string m_UserHash;

	public bool HasUserHash()
	{
		return ! String.IsNullOrEmpty(m_UserHash);
	}

	// サーバーから送られてきたユーザー固有キーを保存しているか確認
	// ゲーム開始直後にチェックする
	// 一気にログアウトを促すので、サーバーと通信する前の開始時点でチェック
	public void CheckUserHash()
	{
		// Without a token, the saved user key is deleted, so encryptionKey falls back to the
		// default. With both a token and a hash in memory, the hash is written again. With a token
		// but no hash, nothing changes.
		if (! HasPt())
		{
			PlayerPrefs.DeleteKey(Cipher.USER_KEY_KEY);
			m_UserHash = null;
		}
		else if (HasUserHash())
		{
			SetUserHash(m_UserHash);
		}
	}

	// サーバーから ユーザー固有キーを受け取ったタイミングで保存する
	// メンテ強制ログアウト用にここで保存している
	public void SetUserHash(string userHash)
	{
		// This is the key encryptionKey reads, so every request after this call is encrypted with
		// the new value.
		PlayerPrefs.SetString(Cipher.USER_KEY_KEY, userHash);
		m_UserHash = userHash;
	}

	
    private Language m_language;

    public void setLanguage(Language language)
    {
        m_language = language;
    }

	public string getLanguageSuffix()
	{
        // Any language other than English maps to ja.
        switch(m_language)
        {
            case Language.English:
                return "en";


            case Language.Japanese:
            default:
                return "ja";
        }
	}


    protected override void Init()
    {
        setLanguage(Singleton<CasinoApp>.I.language);
    }


    /// <summary>
    /// 送信時のHTTPヘッダーを作成する
    /// </summary>
    private string[] CreateHeaders()
    {
        List<string> headers = new List<string>();

        // The token header is sent whenever m_pt is not null, even if it is empty; the language
        // header is always added.
        if (m_pt != null)
        {
            headers.Add("X-BRAROVIK-CASINO-PT");
            headers.Add(m_pt);
        }

        headers.Add("X-BRAROVIK-CASINO-LANG");
        headers.Add(getLanguageSuffix());

        if (headers.Count == 0)
        {
            return null;
        }
        return headers.ToArray();
    }


	/// <summary>
	/// 受信時のHTTPヘッダーを解析する
	/// </summary>
	/// <remarks>
	/// 常に解析できるようにエラー時の処理でも解析する
	/// </remarks>
	private void ParseResponseHeader(Dictionary<string, string> responseHeaders)
    {
        // Saved to disk at once, so the new token survives a restart.
        if (responseHeaders.ContainsKey("X-BRAROVIK-CASINO-SET-PT"))
        {
            m_pt = responseHeaders["X-BRAROVIK-CASINO-SET-PT"];
            PlayerPrefs.SetString(PlayerPrefNamePT, m_pt);
            PlayerPrefs.Save();
        }
    }


	private void ParseUserHash(Dictionary<string, object> res)
	{
		if (! res.ContainsKey("userHash"))
		{
			return;
		}

		// 受け取ったハッシュを端末側に保存しておく
		// メンテに飛んだ時に削除する用
		SetUserHash(Convert.ToString(res["userHash"]));
	}

	/// <summary>
	/// サーバービジョンの解析
	/// </summary>
	private void ParseServerVersion(Dictionary<string, object> res)
	{
		if (! res.ContainsKey("ver"))
		{
			return;
		}

		int serverVersion = Util.ParseInt(res, "ver", 0);
		// Older or equal versions are ignored together with their mh. Stored 5 and received 6 with
		// mh 123 gives 6 and 123. An unparseable mh gives 0, and a missing mh keeps the old hash.
		if(serverVersion > m_serverVersion)
		{
			m_serverVersion = serverVersion;
			if(res.ContainsKey("mh"))
			{
				try
				{
					m_manifestHash = Convert.ToUInt32(res["mh"]);
				}
				catch
				{
					m_manifestHash = 0;
				}
			}
		}
	}


    public void Get(string url, string[] postData, 
    HTTPProgressCallback progressCallback,
    HttpAuthSuccessCallback successCallback, 
    HTTPFailedCallback failedCallback = null, 
    bool noErrorPopup = false,
	float showConnectingTime = 1.0f)
    {
        // The data is encrypted and the headers built at call time, so they use the token and user
        // key current at the call.
        Singleton<HTTP>.I.Get(url, CreateEncryptedPostData(postData), progressCallback, www =>
		{
			CheckResponse(www, successCallback, failedCallback);
        }, failedCallback, CreateHeaders(), noErrorPopup, showConnectingTime);
    }

	public void Post(string url, string[] postData, 
    HTTPProgressCallback progressCallback,
    HttpAuthSuccessCallback successCallback, 
    HTTPFailedCallback failedCallback = null, 
    bool noErrorPopup = false,
	float showConnectingTime = 1.0f)
    {
        Singleton<HTTP>.I.Post(url, CreateEncryptedPostData(postData), progressCallback, www =>
		{
			CheckResponse(www, successCallback, failedCallback);
        }, failedCallback, 
		CreateHeaders(), 
		noErrorPopup, 
		showConnectingTime);
    }

    /// <summary>
    /// ポストデータの作成(暗号化)
    /// </summary>
    private string[] CreateEncryptedPostData(string[] postData)
    {
		if (postData == null)
		{
			return null;
		}

        // An odd-length array gives null, so the request goes out with no data at all. A repeated
        // key makes Dictionary.Add throw.
        if (postData.Length % 2 != 0)
        {
            return null;
        }

        Dictionary<string, string> data = new Dictionary<string, string>();
        for (int i = 0; i < postData.Length; i += 2)
        {
            data.Add(postData[i], postData[i + 1]);
        }

        string encriptData = Cipher.EncryptRJ128(encryptionKey(), Cipher.DEFAULT_IV_128, Json.Serialize(data));

        // The result is always two pairs: {"id","7"} becomes data = the encrypted JSON of
        // {"id":"7"} and apv = the native version name.
        string[] resultData = new string[4];
        resultData[0] = "data";
        resultData[1] = encriptData;

		// 端末側からはマニフェストハッシュは送信しない

		// アプリバージョンを送信するように追加
		resultData[2] = "apv";
		resultData[3] = NetworkNative.getNativeVersionName();

        return resultData;
    }

	/// <summary>
	/// 暗号鍵を生成する
	/// </summary>
	public string encryptionKey()
	{
		// Uses the user key saved by SetUserHash when present, else Cipher.DEFAULT_NETWORKHASH.
		if (PlayerPrefs.HasKey(Cipher.USER_KEY_KEY))
		{
			return PlayerPrefs.GetString(Cipher.USER_KEY_KEY);
		}

		return Cipher.DEFAULT_NETWORKHASH;
	}

	// レスポンスのチェック
	// サーバーから送られてきたデータをチェックして、カジノサーバー側にアップデートがあったり
	// ポイント計算に食い違いがあったらチェックする
    private void CheckResponse(WWW www, HttpAuthSuccessCallback successCallback, HTTPFailedCallback failedCallback)
    {
        // Headers are parsed before decryption, so a new token is kept even if the body cannot be
        // read.
        Dictionary<string, object> response;

		// カジノサーバーから受信したヘッダーの解析
        ParseResponseHeader(www.responseHeaders);

        // 受信データを復号化
        try
        {
            response = DecryptResponse(www);
        }
        catch (AuthFailureException e)
        {
            // Decryption failures show a popup first and call failedCallback only when it is
            // closed. Other errors call it at once as SERVER_ERROR.
            Singleton<CommonUIManager>.I.ShowPopup(Util.GetString("AUTH_FAILURE"), () =>
            {
                if (failedCallback != null)
                {
                    failedCallback(HTTP.ErrorType.SERVER_ERROR, e.Message);
                }
            });
            return;
        }
        catch (Exception e)
        {
            if (failedCallback != null)
            {
                failedCallback(HTTP.ErrorType.SERVER_ERROR, e.Message);
            }
            return;
        }

        // A null result calls neither callback.
        if (response == null)
        {
            return;
        }

        // 受信データの判定
        try
        {
            // 成功時の処理を実行
            successCallback(response);
        }
        catch (Exception e)
        {
            if (failedCallback != null)
            {
                failedCallback(HTTP.ErrorType.SERVER_ERROR, e.Message);
            }
        }
    }

    /// <summary>
    /// 受信データの復号化
    /// </summary>
    private Dictionary<string, object> DecryptResponse(WWW www)
    {
        string signature = null;

        var keys = www.responseHeaders;
        foreach (KeyValuePair<string, string> kv in keys)
        {
            // The signature header is matched case-insensitively, and if it appears more than
            // once, the last value is used.
            string key = kv.Key.ToLower();
            if (key == "x-signature")
            {
                signature = kv.Value.Trim();
            }
        }

        if (signature == null)
        {
            string logTxt = "Response Error URL{" + www.url + "} Signature is null";

            throw new Exception("signature is null");
        }

        byte[] responseBodyEncrypted = null;
        
        try
        {
            // The body text is decrypted with the same key used for sending, then inflated and
            // verified against the signature before it is parsed.
            responseBodyEncrypted = Cipher.DecryptRJ128Byte(encryptionKey(), Cipher.DEFAULT_IV_128, www.text);
        }
        catch(Exception)
        {
            // 謎エラーが大量発生しているので

            string strBuilder = "Response Error URL{" + www.url + "} Fail to Decrypt";

            throw new AuthFailureException(strBuilder);
		}

		if (responseBodyEncrypted == null)
		{
			throw new AuthFailureException("Failed to decrypt");
		}
        string responseBody = GzUncompress(responseBodyEncrypted);
        if (! Cipher.verify(responseBody, signature))
        {
            string logTxt = "Response Error URL{" + www.url + "} Signature is invalid";
            throw new Exception("Signature is invalid.");
        }

        // After parsing, version, manifest hash and user hash are read from every response before
        // the caller sees it.
        Dictionary<string, object> dict = Json.Deserialize(responseBody) as Dictionary<string, object>;

        // とりあえずここで行う
        // 値があれば取る仕様
        ParseServerVersion(dict);
        ParseUserHash(dict);
        return dict;
    }

    /// <summary>
    /// GZIPファイルから圧縮を解凍する
    /// </summary>
    /// <param name="gzEncrypted"></param>
    /// <returns></returns>
    public static string GzUncompress(byte[] gzEncrypted)
    {
        // Inflates zlib data and decodes the result as UTF-8 text.
        byte[] res = BestHTTP.Decompression.Zlib.ZlibStream.UncompressBuffer(gzEncrypted);
        string result = Encoding.UTF8.GetString(res);
        return result;
    }
}
