/*
 * Holds the asset-bundle entries (file name, version text, CRC) for one Kind and looks them up by
 * file name. Load parses comma-separated text into both a serialized list and a map keyed by file
 * name. GetData, GetVersion, GetCRC and Contains read only the map. When a file name repeats, the
 * map keeps the first entry while the list keeps every row.
 */
using System.IO;
using System.Collections.Generic;

//-----------------------
// DLC用のアセットバンドルのマニフェスト
//-----------------------
[System.Serializable]
public class AssetBundleManifest {
	//-----------------------
	// Public Types
	//-----------------------
	public enum Kind {
		Common,			// 通常リソース.
		Japanese,		// 日本語用リソース.
		English,		// 英語用リソース.
		Max,
	}
	
	//-----------------------
	// マニフェストの要素
	//-----------------------
	[System.Serializable]
	public class Data {
		public string filename;		// テキストファイルやアセットバンドルのファイル名.
		public string version;		// バージョン情報.
		public uint   crc;			// 整合性チェック用.

		public Data(string filename, string version, uint crc) {
			this.filename	= filename;
			this.version	= version;
			this.crc		= crc;
		}

		public string filenameWithVertsion {
			get {
				// Example: version "12" and filename "ui.unity3d" give "12_ui.unity3d".
				return version + "_" + filename;
			}
		}

		public void Dump() {
		}
	};
	
	//-----------------------
	// Private Variables
	//-----------------------
	AssetBundleManifest.Kind				m_kind;
	[UnityEngine.SerializeField]
	List<Data>								m_manifests     = new List<Data>();
	/// <summary>
	/// Lookup table keyed by bare file name; only Load and Add fill it.
	/// </summary>
	Dictionary<string, Data>				m_manifestMap	= new Dictionary<string, Data>();
	static readonly string[]				NEW_LINE_CODES	= new string[]{ "\n", "\r\n", "\r" };
	
	//-----------------------
	// Public Methods
	//-----------------------
	public AssetBundleManifest(Kind kind) {
		m_kind = kind;
	}

	public Kind kind {
		get { return m_kind; }
	}

	public Dictionary<string, Data> manifestMap {
		get { return m_manifestMap; }
	}

	//-----------------------
	// 指定された要素を参照る
	//-----------------------
	public Data GetData(string filename) {
		Data data;
		if (m_manifestMap.TryGetValue(filename, out data)) {
			return data;
		}
		return null;
	}

	//-----------------------
	// 指定された要素のバージョンを参照る
	//-----------------------
	public int GetVersion(string filename) {
		Data data = GetData(filename);
		if (data == null) {
			return 0;
		}
		// A missing entry returns 0, but int.Parse throws if the stored version text is not an
		// integer.
		int version = int.Parse(data.version);
		return version;
	}

	//-----------------------
	// 指定された要素のCRCを参照る
	//-----------------------
	public uint GetCRC(string filename) {
		Data data = GetData(filename);
		if (data == null) {
			return 0;
		}
		return data.crc;
	}

	//-----------------------
	// 指定した要素がマニフェストに登録されているか
	//-----------------------
	public bool Contains(string filename) {
		Data data;
		if (m_manifestMap.TryGetValue(filename, out data)) {
			return true;
		}
		return false;
	}

	//-----------------------
	// 全ての要素を削除
	//-----------------------
	public void Clear() {
		// Only the map is emptied; the serialized list keeps its rows.
		m_manifestMap.Clear();
	}

	//-----------------------
	// マニフェスト要素を追加
	//-----------------------
	public void Add(Data data) {
		// Dictionary.Add throws if the file name is already registered, whereas Load skips
		// repeats.
		m_manifestMap.Add(data.filename, data);
	}
	
	//-----------------------
	// CSV形式で書かれテキストデッタからマニフェスト要素を取得
	//-----------------------
	public void Load(string manifestData) {
		m_manifestMap.Clear();
		m_manifests.Clear();
		// Splitting on all three newline styles gives one entry per line even with mixed line
		// endings; empty lines fail the three-column check below.
		string[] lines = manifestData.Split(NEW_LINE_CODES, System.StringSplitOptions.None);
		//minifestFileName, minifestVersion, minifestCrc の順で記述されているので
		foreach (string line in lines) {
			string[] words = line.Split(',');
			if (words.Length != 3) {
				continue;
			}
			// Path.GetFileName drops any directory part of the first column, so "dir/a.unity3d" is
			// keyed as "a.unity3d"; uint.Parse throws on a CRC column that is not a number.
			Data data = new Data(Path.GetFileName(words[0]), words[1], uint.Parse(words[2]));
			Data dupData = null;
			
			// Jpn Engは先にCOMMONを登録しているので、同じデータを含む場合があるのでその場合は追加しない
			if( !m_manifestMap.TryGetValue( data.filename, out dupData ) )
			{	// 追加.
				m_manifestMap.Add(data.filename, data);
			}
			// Every row is appended to the list, including rows whose name was already in the map.
			m_manifests.Add( data );
		}
	}
}
