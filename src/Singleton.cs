using UnityEngine;

/// <summary>
/// シングルトンベースクラス
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	/// <summary>
	/// インスタンス
	/// </summary>
	private static T instance = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public Singleton() { }
	
	static private string s = "a";

	/// <summary>
	/// インスタンスが存在するかどうか
	/// </summary>
	/// <returns>インスタンスが存在するかどうか</returns>
	public static bool HasInstance() {
		return instance != null;
	}
	
	/// <summary>
	///　インスタンスの取得
	/// </summary>
	/// <returns>インスタンス</returns>
	public static T GetInstance() {
		// Never creates a GameObject; returns null when no active T is in the scene.
		if (instance != null)
		{
			return instance;
		}
		
		return createInstance();
	}

	/// <summary>
	/// インスタンスの取得プロパティ
	/// </summary>
	public static T I
	{
		get { return GetInstance(); }
	}
	
	/// <summary>
	/// インスタンスの削除
	/// </summary>
	public static void Destroy() {
		if (HasInstance()) {
			// After this, the next GetInstance searches the scene again.
			Destroy(instance.gameObject);
			instance = null;
		}
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	protected virtual void Awake() {
		// 新インスタンス生成
		if (instance == null) {
			// Adopts whatever FindObjectOfType returns, which need not be this object.
			createInstance();
		}
	}

	/// <summary>
	/// 新インスタンス生成
	/// </summary>
	/// <returns>生成したインスタンス</returns>
	private static T createInstance() {
		T candidate = null;
		
		lock (s)
		{
			if(instance != null)
			{
				return instance;
			}				

			// 型のGameObjectが存在したらそれをインスタンスへセットする
			candidate = GameObject.FindObjectOfType(typeof(T)) as T;
			if (candidate != null)
			{
				// Init runs each time a scene object is adopted, including again after Destroy
				// clears the reference.
				candidate.Init();
			}
		}
		
		instance = candidate;
		return instance;
	}

	/// <summary>
	/// 各種初期化処理
	/// </summary>
	protected virtual void Init()
	{
		// Noop
	}

	/// <summary>
	/// アプリケーション終了時処理
	/// </summary>
	private void OnApplicationQuit() {
		// 開放
		instance = null;
	}

	/// <summary>
	/// アプリケーションのポーズ、リジューム処理
	/// </summary>
	/// <param name="isPause">ポーズかどうか</param>
	protected virtual void OnApplicationPause(bool isPause)
	{
		
	}
}
