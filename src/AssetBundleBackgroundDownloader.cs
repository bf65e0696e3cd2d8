/*
 * Queues background downloads of the large building sprite bundles, one per building and group,
 * for groups 3, 2 and 1 in that order. A single flag gates Download: while it is true the method
 * returns at once. Download itself clears the flag when it finds a bundle not yet downloaded or
 * when a request fails, so a later call checks again.
 */
using UnityEngine;

// 背景AssetBundleのダウンローダー（アプリ開始時に一度だけダウンロードリクエストを送る）
public class AssetBundleBackgroundDownloader : Singleton<AssetBundleBackgroundDownloader>
{
	[SerializeField]
	bool m_downloaded = false;	// リクエスト送り済みフラグ
	
	protected override void Awake()
	{
		base.Awake();
		// Set after base.Awake, so Download does nothing from startup until the flag is cleared.
		m_downloaded = true; //起動時は通常、ダウンロードしない
	}

	// 建物背景のダウンロード
	public void Download()
	{
		// リクエストが送り済みなら何もしない
		if( m_downloaded == true )
		{
			return;
		}

		// リクエスト送り済みフラグを立てる
		m_downloaded = true;

		// Groupでの上位（３，２，１）から取得する
		// Group位置が下位建物ほど画像が小さいので表示優先度の低い画像も同時にDLしてもサイズ的に問題はないです。
		for( int i = 3; i > 0; i-- )
		{
			// 建物情報を取得する
			var buildingList = Singleton<ServerDataManager>.I.buildings;

			for( int j = 0; j < buildingList.Count; j++ )
			{
				var building = buildingList[j];

				// Group id is the building id followed by the group as two digits, so id 12 in
				// group 3 gives "1203".
				string buildingGroupId = building.id.ToString() + i.ToString("D2");

				// ダウンロードする画像の情報を設定
				string partialPath = PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString() + buildingGroupId;
				// The partial path is the label name plus the group id, and it also keys the
				// manifest version and CRC used below.
				string assetBundleName = Singleton<AssetBundleManager>.I.GetUrl( partialPath );
				AssetBundleDownloader.RequestInfo requestInfo = new AssetBundleDownloader.RequestInfo(
																	assetBundleName,
																	Singleton<AssetBundleManifestManager>.I.GetVersion( partialPath ),
																	Singleton<AssetBundleManifestManager>.I.GetCRC( partialPath ),
																	4,
																	10f,
																	PosType.BACKGROUND,
																	null,
																	( NetworkErrorCode errorCode ) =>
																	{
																		// 失敗した時はリクエスト送り直すようにフラグをfalseに戻す
																		m_downloaded = false;
																	},
																	null );

				// DLが終わっていなければリクエストを投げる
				if( AssetBundleDownloader.IsDownloaded( requestInfo ) == false )
				{
					// 未ダウンロードのものがあれば次回もリクエストするようにフラグをfalseに戻す
					m_downloaded = false;

					// リクエストが送られているか
					if( Singleton<AssetBundleDownloader>.I.IsRequested( requestInfo ) == false )
					{
						// 背景アイコンのダウンロードリクエストを送る
						Singleton<AssetBundleDownloader>.I.DownloadAssetBundle( requestInfo );
					}
				}
			}
		}
	}
}
