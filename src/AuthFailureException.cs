/*
 * Exception carrying only a message, passed unchanged to Exception.
 */
using UnityEngine;
using System;

/// <summary>
/// 認証失敗時の例外.
/// </summary>
public class AuthFailureException : Exception
{
	public AuthFailureException(string message)
	:base(message)
	{

	}
}
