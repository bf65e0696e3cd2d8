/*
 * Maps asset paths and language variants to the source folders, manifest folders, manifest file
 * names and output folders used when asset bundles are exported in three variants: common,
 * Japanese and English. GetExportLanguage classifies a path by the ExternalResources folder it
 * lies under. The GetExternalRecourcesDir, GetManifestDirname, GetManifestFileName and
 * GetExportAssetBundleDir switches turn that variant into names, and each falls back to the common
 * value. GetAssetBundleFileName turns a source path into a flat bundle name. The class also holds
 * a static list of build asset entries and a static language setting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// エクスポートしたアセットバンドルの配置情報
/// </summary>
public class AssetBundleUtil
{
	/// <summary>
	/// アセットバンドル出力言語
	/// </summary>
	public enum ExportLanguage
	{
		/// <summary>
		/// GetExportLanguage returns ExportCommon for any path that is not under one of the two
		/// language folders.
		/// </summary>
		ExportCommon,	// 言語によって使い分けられていないリソース
		ExportJa,		// 日本語用リソース
		ExportEn,		// 英語用リソース
	};

	/// <summary>
	/// ExternalResouresのディレクトリ名
	/// </summary>
	public const string EXTERNAL_RESOURCES_DIR = "ExternalResources";
	
	/// <summary>
	/// ExternalResouresのディレクトリ(日本語用)
	/// </summary>
	public const string EXTERNAL_RESOURCES_JA_DIR = "ExternalResources_Ja";

	/// <summary>
	/// ExternalResouresのディレクトリ(英語用)
	/// </summary>
	public const string EXTERNAL_RESOURCES_EN_DIR = "ExternalResources_En";

	/// <summary>
	/// アセットバンドル出力時の拡張子
	/// </summary>
	public const string ASSET_BUNDLE_EXT = ".unity3d";

	/// <summary>
	/// 共通のアセットバンドル出力先
	/// </summary>
	public const string PLATFORM_DIR = "a";				// ソースをバイナリに書いたりしているため x/ios/などとしておらず、このように暫定的に設定している

	/// <summary>
	/// 日本語用アセットバンドル出力先（common/Ja官言語方式かつWindwos/MAC用は別途で作るため,プラットフォーム無しで設定している）
	/// </summary>
	public const string PLATFORM_JA_DIR = "a_ja";

	/// <summary>
	/// 英語用アセットバンドル出力先（common/Ja官言語方式かつWindwos/MAC用は別途で作るため,プラットフォーム無しで設定している）
	/// </summary>
	public const string PLATFORM_EN_DIR = "a_en";

	/// <summary>
	/// アセットバンドルの接頭辞 日本語
	/// </summary>
	private const string BUNDLE_PREFIX_JA = "JA__";

	/// <summary>
	/// アセットバンドルの接頭辞 英語
	/// </summary>
	private const string BUNDLE_PREFIX_EN = "EN__";

	/// <summary>
	/// 共通アセットバンドルのマニフェスト（AssetBundleDownloader.csを参照)
	/// </summary>
	public const string MANIFEST_FILENAME = "MANIFEST_" + PLATFORM_DIR + ".txt";							// MANIFEST_a.txt

	/// <summary>
	/// 日本語用アセットバンドルのマニフェスト（AssetBundleDownloader.csを参照)
	/// </summary>
	public const string MANIFEST_FILENAME_JA = "MANIFEST_" + PLATFORM_JA_DIR + ".txt";		// MANIFEST_a_ja.txt

	/// <summary>
	/// 英語用アセットバンドルのマニフェスト（AssetBundleDownloader.csを参照)
	/// </summary>
	public const string MANIFEST_FILENAME_EN = "MANIFEST_" + PLATFORM_EN_DIR + ".txt";		// MANIFEST_a_en.txt

	/// <summary>
	/// 共通アセットバンドルのマニフェストが格納されているディレクトリ
	/// </summary>
	public const string MANIFEST_DIRNAME = "Manifest";

	/// <summary>
	/// 日本語アセットバンドルのマニフェストが格納されているディレクトリ
	/// </summary>
	public const string MANIFEST_DIRNAME_JA = "Manifest_Ja";

	/// <summary>
	/// 英語アセットバンドルのマニフェストが格納されているディレクトリ
	/// </summary>
	public const string MANIFEST_DIRNAME_EN = "Manifest_En";

	/// <summary>
	/// マニフェストも含めてアセットバンドルの元アセットが所属するAssetBundle(AssetBundleUpdaterCmdPlugin.cs参照）
	/// </summary>
	public const string MANIFEST_ASSET_BUNDLE_NAME    = "Manifest__464";

	/// <summary>
	/// マニフェストも含めてアセットバンドルの元アセットが所属するAssetBundle(AssetBundleUpdaterCmdPlugin.cs参照）
	/// </summary>
	public const string MANIFEST_ASSET_BUNDLE_NAME_JA = "Manifest_Ja__464";

	/// <summary>
	/// マニフェストも含めてアセットバンドルの元アセットが所属するAssetBundle(AssetBundleUpdaterCmdPlugin.cs参照）
	/// </summary>
	public const string MANIFEST_ASSET_BUNDLE_NAME_EN = "Manifest_En__464";

	/// <summary>
	/// Buiinfo/Common/platformIdで生成され、アセットバンドルを出力する出力先と配置先それぞれが所有している。
	/// </summary>
	public const string MANIFEST_PLATFORM_DIR	 	  = PLATFORM_DIR;

	/// <summary>
	/// 出力したアセットバンドルをエクスポートする場所
	/// </summary>
	public const string EXPORT_ASSET_BUNDLE_DIR = "AssetBundles/464/";
	
	/// <summary>
	/// 共通アセットバンドルとして出力するアセット情報
	/// </summary>
	public static List<BuildAssetInfo> BUILD_SHARED_ASSET_INFO = new List<BuildAssetInfo>();

	/// <summary>
	/// アセット及びアセットバンドルの言語属性
	/// </summary>
	private static Language s_language = Language.Japanese;


	/// <summary>
	/// アセットバンドルの出力先を取得する
	/// </summary>
	public static ExportLanguage GetExportLanguage( string absPath )
	{
		// The pattern is the folder name wrapped in slashes, so only paths with forward slashes
		// and that exact folder match. The Japanese folder is tested before the English one, and a
		// path under plain ExternalResources matches neither.
		if( System.Text.RegularExpressions.Regex.IsMatch( absPath, "/" + EXTERNAL_RESOURCES_JA_DIR + "/" ) )
		{
			return ExportLanguage.ExportJa;
		}
		else if( System.Text.RegularExpressions.Regex.IsMatch( absPath, "/" + EXTERNAL_RESOURCES_EN_DIR + "/" ) )
		{
			return ExportLanguage.ExportEn;
		}
		
		return ExportLanguage.ExportCommon;
	}

	/// <summary>
	/// 指定した言語属性のAssetExportをするExternalResourcesのディレクトリ名を取得する
	/// </summary>
	public static string GetExternalRecourcesDir( ExportLanguage exportLanguage )
	{
		switch( exportLanguage )
		{
		// Unknown enum values fall back to the common folder, as they do in the other switches
		// below.
		case ExportLanguage.ExportCommon:		return EXTERNAL_RESOURCES_DIR;
		case ExportLanguage.ExportJa:			return EXTERNAL_RESOURCES_JA_DIR;
		case ExportLanguage.ExportEn:			return EXTERNAL_RESOURCES_EN_DIR;
		default:								return EXTERNAL_RESOURCES_DIR;
		}
	}

	/// <summary>
	/// 指定した言語属性でAssetBundleに添付したマニフェストが保存されているディレクトリ名を取得する
	/// </summary>
	public static string GetManifestDirname( ExportLanguage exportLanguage )
	{
		switch( exportLanguage )
		{
		// Each variant has its own manifest directory; unknown values get the common name.
		case ExportLanguage.ExportCommon:		return MANIFEST_DIRNAME;
		case ExportLanguage.ExportJa:			return MANIFEST_DIRNAME_JA;
		case ExportLanguage.ExportEn:			return MANIFEST_DIRNAME_EN;
		default:								return MANIFEST_DIRNAME;
		}
	}

	/// <summary>
	///  指定した言語属性でのマニフェストファイル名を取得する
	/// </summary>
	public static string GetManifestFileName( ExportLanguage exportLanguage )
	{
		switch( exportLanguage )
		{
		case ExportLanguage.ExportCommon:		return MANIFEST_FILENAME;
		case ExportLanguage.ExportJa:			return MANIFEST_FILENAME_JA;
		case ExportLanguage.ExportEn:			return MANIFEST_FILENAME_EN;
		default:								return MANIFEST_FILENAME;
		}
	}

	/// <summary>
	/// アセットバンドルの出力先を取得する
	/// </summary>
	public static string GetExportAssetBundleDirWithAbsPath( string absPath )
	{
		ExportLanguage exportLanguage = GetExportLanguage( absPath );

		// Gives the same result as GetExportAssetBundleDir(GetExportLanguage(absPath)); for
		// example, a path under /ExternalResources_En/ gives "AssetBundles/464/a_en".
		if( exportLanguage == ExportLanguage.ExportJa  ) {	return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_JA_DIR;	}
		if( exportLanguage == ExportLanguage.ExportEn  ) {	return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_EN_DIR;	}
		
		return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_DIR;
	}

	/// <summary>
	/// 指定した言語属性のアセットバンドルの出力先を取得する
	/// </summary>
	public static string GetExportAssetBundleDir( ExportLanguage exportLanguage )
	{
		switch( exportLanguage )
		{
		// EXPORT_ASSET_BUNDLE_DIR already ends in a slash, so the variant folder is appended with
		// no separator added here.
		case ExportLanguage.ExportCommon:		return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_DIR;
		case ExportLanguage.ExportJa:			return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_JA_DIR;
		case ExportLanguage.ExportEn:			return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_EN_DIR;
		default:								return EXPORT_ASSET_BUNDLE_DIR + PLATFORM_DIR;
		}
	}


	/// <summary>
	/// アセットバンドルのファイル名は、ExternalResources...から始まるパスを__でくっつけた名前(.unity3dなし).
	/// </summary>
	public static string GetAssetBundleFileName(string externalResourceAbsFileName)
	{
		// 日本語専用や英語専用リソースの場合、言語属性を付加して出力するため、言語属性を含むディレクトリまで削除しておく
		string relFileName = System.Text.RegularExpressions.Regex.Replace( externalResourceAbsFileName, "^.*"+EXTERNAL_RESOURCES_JA_DIR+"/",  string.Empty );
			   // Each pattern is anchored at the start and greedy, so everything up to the last
			   // occurrence of that folder and its slash is removed. Trace:
			   // "/p/Assets/ExternalResources_Ja/ui/top.png" becomes "ui/top.png" here. The common
			   // pattern then leaves it untouched, because it needs "/" right after
			   // "ExternalResources". Its slashes are finally replaced with "__", giving
			   // "ui__top.png", so the language folder never appears in the name and the source
			   // extension is kept.
			   relFileName = System.Text.RegularExpressions.Regex.Replace( relFileName,                  "^.*"+EXTERNAL_RESOURCES_EN_DIR+"/",  string.Empty );

		// それ以外はフルパスから最大パスである ExternalResourecesまでを切り落とす
		return System.Text.RegularExpressions.Regex.Replace( relFileName, "^.*"+EXTERNAL_RESOURCES_DIR+"/", string.Empty ).Replace("/", "__");
	}


	/// <summary>
	/// アセットの言語を設定
	/// </summary>
	public static void SetLanguage( Language language )
	{
		// Overwrites the single static language value shared by every caller.
		s_language = language;
	}

	/// <summary>
	/// ビルド時にアセットバンドルにして出力するアセットの情報
	/// </summary>
	public class BuildAssetInfo
	{
		/// <summary>
		/// Plain holder of a directory, an extension and a label; BUILD_SHARED_ASSET_INFO holds
		/// entries of this type.
		/// </summary>
		public string dir;
		public string ext;
		public string label;
		public BuildAssetInfo(string dir, string ext, string label)
		{
			this.dir	= dir;
			this.ext	= ext;
			this.label	= label;
		}
	}
}
