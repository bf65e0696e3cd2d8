using UnityEngine;

/// <summary>
/// レベルアップのポップアップで建物・車などのインスタンス生成し画像を設定する
/// </summary>
public class LevelupNewItem : MonoBehaviour
{
	//建物名テキスト
	[SerializeField] private exSpriteFont m_name;
	
	//Newラベル
	[SerializeField] private SpriteRenderer m_newLabel;

	//建築数テキスト
	[SerializeField] private exSpriteFont m_buildCnt;

	[SerializeField] private Transform m_effect;
	
	/// <summary>
	/// 外部から画像ファイルのpathを指定して、情報を設定する
	/// </summary>
	/// <param name='path'>
	/// データのpath
	/// </param>
	/// <param name='imagePos'>
	/// 画像の表示座標
	/// </param>
	/// <param name='imageScale'>
	/// 画像の表示スケール
	/// </param>
	/// <param name='name'>
	/// 建物名
	/// </param>
	/// <param name='cam'>
	/// カメラ
	/// </param>
	public void InitSpriteRenderer( string path, Vector3 imagePos, Vector3 imageScale, string name, Camera cam )
	{
		// The image is placed on layer 24 together with its children, matching the other Init
		// methods.
		SpriteRenderer buildingImage = Util.InstantiateSpriteRenderer( path );
		
		buildingImage.transform.parent = this.transform;
		buildingImage.transform.localPosition = imagePos;
		buildingImage.transform.localScale = imageScale;
		buildingImage.transform.gameObject.SetLayer(24, true);
		
		InitInternal(name, cam, 1, 0);
	}
	
	/// <summary>
	/// 建物画像を非同期で取得して設定する
	/// </summary>
	/// <param name="buildingId">建物ID</param>
	/// <param name="imagePos">イメージ位置</param>
	/// <param name="imageScale">イメージスケール</param>
	/// <param name="name">名前</param>
	/// <param name="cam">カメラ</param>
	/// <param name="newFlg">NEW(1)・OLD(0)判定フラグ</param>
	/// <param name="buildCnt">建築数</param>
	public void InitBuildingSpriteRenderer( int buildingId, Vector3 imagePos, Vector3 imageScale, string name, Camera cam, int newFlg, int buildCnt )
	{
		// The renderer is made straight away, but it is only parented, positioned and placed on
		// the layer once the async load calls back, so until then it sits outside this item.
		var render = Util.InstantiateSpriteRenderer(null);
		ResourceImage.SetAsyncMiddleImage(buildingId, render, () =>
		{
				render.transform.parent = this.transform;
				render.transform.localPosition = imagePos;
				// The middle image scale is applied on top of imageScale, so each sprite is sized
				// from its own loaded image.
				render.transform.localScale = imageScale * ResourceImage.GetMiddleImageScale(render.sprite);
				render.transform.gameObject.SetLayer(24, true);
		}, null);
		
		// The labels are set right away and do not wait for the image to load.
		InitInternal(name, cam, newFlg, buildCnt);
	}

    /// <summary>
    /// Loads the vehicle image from the traffic sprites bundle by id; the item is always shown with
    /// the new label.
    /// </summary>
    public void InitTrafficSpriteRenderer( int trafficId, Vector3 imagePos, Vector3 imageScale, string name, Camera cam )
    {
		var render = Util.InstantiateSpriteRenderer(null);
		ResourceImage.SetAsyncImage(PartialAssetBundleLabel.Sprites__Traffic__.ToString(), trafficId.ToString(), render, () =>
		{
			render.transform.parent = this.transform;
			render.transform.localPosition = imagePos;
			render.transform.localScale = imageScale;
			render.transform.gameObject.SetLayer(24, true);
        }, null);
        InitInternal(name, cam, 1, 0);
    }

	/// <summary>
	/// 外部からPrefabのpathを指定して、情報を設定する
	/// </summary>
	/// <param name='imagePrefabPath'>
	/// 画像ファイルのPrefabパス
	/// </param>
	/// <param name='imagePos'>
	/// 画像の表示座標
	/// </param>
	/// <param name='imageScale'>
	/// 画像の表示スケール
	/// </param>
	/// <param name='name'>
	/// 建物名
	/// </param>
	/// <param name='cam'>
	/// カメラ
	/// </param>
	public void Init( string imagePrefabPath, Vector3 imagePos, Vector3 imageScale, string name, Camera cam )
	{
		//Prefabをロード
		GameObject prefab = (GameObject)Resources.Load( imagePrefabPath );
		// When the prefab is missing the method returns before InitInternal, so the name, labels
		// and effect are left untouched.
		if ( prefab == null )
		{
			return ;
		}
		
		Transform trans = ((GameObject)Instantiate(prefab)).GetComponent<Transform>();
		
		trans.parent = this.transform;
		trans.localPosition = imagePos;
		trans.localScale = imageScale;
		
		// This sets the layer by the name "Levelup" on the root object only, unlike the recursive
		// layer 24 used by the other Init methods.
		trans.gameObject.layer = LayerMask.NameToLayer("Levelup");
		
		InitInternal(name, cam, 1, 0);
	}
	
	/// <summary>
	/// 共通設定処理をまとめた内部メソッド
	/// </summary>
	private void InitInternal(string name, Camera cam, int newFlg, int buildCnt)
	{
		m_name.renderCamera = cam;
		m_name.text = name;

		m_buildCnt.renderCamera = cam;
		//new建物の場合
		if (newFlg == 1)
		{
			m_newLabel.enabled = true;
			m_buildCnt.enabled = false;
		}
		else//一件以上建っている建物の場合
		{
			m_newLabel.enabled = false;
			// The count text is the UNIT_PLUS string followed by the number.
			m_buildCnt.text = Util.GetString("UNIT_PLUS") + buildCnt.ToString();
			m_buildCnt.enabled = true;
		}

		// The effect stays hidden until ActivateEffect is called.
		m_effect.gameObject.SetActive(false);
	}

	public void ActivateEffect()
	{
		m_effect.gameObject.SetActive(true);
	}
}
