// Small working replacement for the EncryptedPlayerPrefs script, which no registry serves; own code,
// written from its callers. Each int is kept in PlayerPrefs beside a hash of its key, its value and one
// of the keys; a value whose hash matches none of the keys reads as 0, so an edited value is refused.
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static string[] keys;
	static readonly System.Random pick = new System.Random();

	static string Hash(string key, int value, string secret)
	{
		return System.Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key + "_" + value + "_" + secret)));
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.SetString(key + "_hash", Hash(key, value, keys[pick.Next(keys.Length)]));
	}

	public static int GetInt(string key)
	{
		int value = PlayerPrefs.GetInt(key);
		string hash = PlayerPrefs.GetString(key + "_hash");
		return keys.Any(k => Hash(key, value, k) == hash) ? value : 0;
	}
}
