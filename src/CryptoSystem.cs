/*
 * Turns save strings into Base64 AES ciphertext and back, using a key string held on the
 * CryptoSystem singleton; text is encoded as UTF-16 before encryption and decoded the same way
 * after.
 */
using System.Security.Cryptography;
using UnityEngine;
using System;
using System.Text;

public class CryptoSystem : Singleton<CryptoSystem>
{
    public string m_keyLocal;
    public static string KeyLocal
    {
        get
        {
            return Instance.m_keyLocal;
        }
    }
    /// <summary>
    /// The key string's UTF-8 bytes become the AES key, so it must encode to a length AES accepts,
    /// such as 32 bytes; ECB mode uses no IV, so equal input always yields equal output.
    /// </summary>
    private static Aes CreateAes ()
    {
        Aes _aes = new AesCryptoServiceProvider();
        _aes.KeySize = 256;
        _aes.Mode = CipherMode.ECB;
        _aes.Key = Encoding.UTF8.GetBytes(KeyLocal);
        return _aes;
    }

	private static Aes CreateAesWithKey (string p_key)
	{
		Aes _aes = new AesCryptoServiceProvider ();
		_aes.KeySize = 256;
		_aes.Mode = CipherMode.ECB;
		_aes.Key = Encoding.UTF8.GetBytes (p_key);
		return _aes;
	}

	public static string Encryption (string p_text)
	{
		byte[] _data = Encoding.Unicode.GetBytes (p_text);
		return Convert.ToBase64String (EncryptionBytes (_data));
	}

	public static byte[] EncryptionBytes (byte[] p_input)
	{
		using Aes _aes = CreateAes ();
		using ICryptoTransform _encryptor = _aes.CreateEncryptor ();
		return _encryptor.TransformFinalBlock (p_input, 0, p_input.Length);
	}

	public static string EncryptionWithKey (string p_text, string p_key)
	{
		byte[] _data = Encoding.Unicode.GetBytes (p_text);
		using Aes _aes = CreateAesWithKey (p_key);
		using ICryptoTransform _encryptor = _aes.CreateEncryptor ();
		return Convert.ToBase64String (_encryptor.TransformFinalBlock (_data, 0, _data.Length));
	}

	/// <summary>
	/// Only reverses Encryption with the singleton key; text from EncryptionWithKey under another
	/// key will not decrypt here.
	/// </summary>
	public static string Decryption (string cypherText)
	{
		byte[] _data = Convert.FromBase64String (cypherText);
		return Encoding.Unicode.GetString (DecryptionBytes (_data));
	}

	public static byte[] DecryptionBytes (byte[] p_input)
	{
		using Aes _aes = CreateAes ();
		using ICryptoTransform _decryptor = _aes.CreateDecryptor ();
		return _decryptor.TransformFinalBlock (p_input, 0, p_input.Length);
	}
}
