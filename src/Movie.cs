/*
 * Plays a movie stored as a TextAsset in an asset bundle. Its bytes are written to the temporary
 * cache folder as an .mp4 file, which is then played full screen from a file URL.
 */
using UnityEngine;
using System;
using System.IO;

// ムービーをひらくよ
public class Movie
{
	// extentionと名前の対応付けみたいな処理をさせたくなったら作ろうか
	private static readonly string EXT_MP4 = ".mp4";

	// ムービー再生をするよ
	// あと、固まるからform外したよ
	public static void Play(string path, string assetName)
	{
		TextAsset data = Singleton<AssetBundleManager>.I.Get<TextAsset>(path, assetName, true);
		string filePath = path+EXT_MP4;
		// Only the file name of path is kept, so a path of movies/intro becomes intro.mp4 directly
		// under temporaryCachePath.
		string fileName = CreateCachePath(filePath);
		try
		{
			File.Delete(fileName);
			File.WriteAllBytes(fileName, data.bytes);
		}
		catch(Exception)
		{
			// 連続実行したら出るので、ブロックしておくよ
		}
		string fileURL = fileName;
		fileURL = "file://" + fileName;

		Handheld.PlayFullScreenMovie(fileURL, Color.black, FullScreenMovieControlMode.Full);
	}

	// ローカルキャッシュへのファイルパス
	private static string CreateLocalCacheURL(string path)
	{
		return "file://" + CreateCachePath(path);
	}

	// ファイルが配置されるパスを作成する
	private static string CreateCachePath(string filepath)
	{
		return Path.Combine(Application.temporaryCachePath, Path.GetFileName(filepath));
	}
}
