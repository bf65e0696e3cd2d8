/*
 * Cleans UIInput text on submit. Validation replaces surrogate pairs and several listed symbol
 * ranges with '*', and StringToInt32 supplies each character's UTF-16 code. After each replacement
 * the scan restarts from the first character by recursion.
 */
using UnityEngine;
using System;

/// <summary>
/// UIInputのOnSubmitイベントで絵文字や特殊記号等の入力チェックを行います
/// </summary>
public class UIInputValidation : MonoBehaviour {
	public void OnSubmit () {
		UIInput input = GetComponent<UIInput>();
		
		//入力チェック
		input.value = Validation( input.value );
		
		//デバッグログ用
		string source = input.value;
		string log = string.Empty;
		
		for ( int i = 0; i < source.Length; i ++ ) {
			string text = source.Substring( i, 1 );
			int charInt32 = StringToInt32( text );
			
			log += string.Format( "0x{0:X4} ", charInt32 );
		}
	}
	
	/// <summary>
	/// 入力できない絵文字、特殊記号は*に変換します
	/// </summary>
	public string Validation ( string source ) {
		for ( int i = 0; i < source.Length; i ++ ) {
			if ( Char.IsSurrogate( source, i ) == true ) {
				//絵文字用
				source = source.Remove( i, Math.Min( 2, source.Length - i ) );
				source = source.Insert( i, "*" );
				
				// Restarts the scan on the new string, since removal and insertion shift the
				// indices.
				return Validation( source );
			}
			
			string text = source.Substring( i, 1 );
			int charInt32 = StringToInt32( text );
			
			//全角チェック
			if ( charInt32 >= 0x2150 && charInt32 <= 0x219F || //ローマ数字
			 charInt32 >= 0x2460 && charInt32 <= 0x24EF || //○数字
			 charInt32 >= 0x2600 && charInt32 <= 0x2604 || //いろいろな記号
			 charInt32 >= 0x2607 && charInt32 <= 0x265F || //いろいろな記号
			 charInt32 >= 0x3220 && charInt32 <= 0x324F || //（数字）
			 charInt32 >= 0x3280 && charInt32 <= 0x33FF || //丸囲み文字
			 charInt32 == 0x005B || charInt32 == 0x005D ) { //[ ]

				//文字を*に変換する
				source = source.Remove( i, 1 );
				source = source.Insert( i, "*" );

				//再帰して次の文字を調べる
				return Validation( source );
			}
		}
		
		return source;
	}
	
	/// <summary>
	/// 文字列から文字コードを返す
	/// </summary>
	public static int StringToInt32 (string s) {
		byte[] bytes = System.Text.Encoding.Unicode.GetBytes (s);
		
		// Rebuilds the UTF-16 code unit from the little-endian bytes: "A" gives 0x41, 0x00, so
		// 0x0041.
		return ((bytes[1] << 8) + bytes[0]);
	}
}
