/*
 * Encrypts and decrypts strings with Rijndael using 256-bit blocks, CBC mode and zero padding, and
 * passes the ciphertext around as Base64. The Default methods use the key and IV from GameDef.
 * Each call builds a fresh cipher object from the UTF-8 bytes of the key and IV strings.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
using System.IO;

public class CryptAES {
	#region デフォルメソッド

	//暗号化
	public static string DefaultEncrypt(string prm_text_to_encrypt) {
		return EncryptRJ256(GameDef.cryptKy, GameDef.cryptIV, prm_text_to_encrypt);
	}

	//複合化
	public static string DefaultDecrypt(string prm_text_to_decrypt) {
		return DecryptRJ256(GameDef.cryptKy, GameDef.cryptIV, prm_text_to_decrypt);
	}

	#endregion

	#region Rijndael256

	//Rijndael256による暗号化メソッド
	public static string EncryptRJ256(string prm_key, string prm_iv, string prm_text_to_encrypt) {
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();

		//Rijndaelオブジェクトのプロパティをセットする
		rijndael.Padding = PaddingMode.Zeros;
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = 256;
		// A 256-bit block is larger than AES's 128-bit block, so the IV must encode to 32 UTF-8
		// bytes and the key to a valid Rijndael key size, or creating the transform fails.
		rijndael.BlockSize = 256;

		//パラメータをセットする
		byte[] src,enc,key,iv;
		key = Encoding.UTF8.GetBytes(prm_key);
		iv = Encoding.UTF8.GetBytes(prm_iv);

		// 文字列をバイト型配列に変換する
		ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
		MemoryStream mStream = new MemoryStream();
		CryptoStream ccStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write);
		
		// 暗号化する文字列をバイト型配列に変換する
		src = Encoding.UTF8.GetBytes(prm_text_to_encrypt);
		
		// バイト型配列を暗号化する
		ccStream.Write(src, 0, src.Length);
		// Zero padding fills out the final block, so a 5-byte text becomes one 32-byte block and
		// then a 44-character Base64 string.
		ccStream.FlushFinalBlock();
		
		enc = mStream.ToArray();
		
		//バイト型配列からBase64変換した文字列を返す
		return System.Convert.ToBase64String(enc);
	}


	//Rijndael256による複合メソッド
	public static string DecryptRJ256(string prm_key, string prm_iv, string prm_text_to_decrypt) {
		//RijndaelManagedオブジェクトを作成
		RijndaelManaged rijndael = new RijndaelManaged();

		//Rijndaelオブジェクトのプロパティをセットする
		rijndael.Padding = PaddingMode.Zeros;
		rijndael.Mode = CipherMode.CBC;
		rijndael.KeySize = 256;
		rijndael.BlockSize = 256;

		//パラメータをセットする
		byte[] key, iv;
		key = System.Text.Encoding.UTF8.GetBytes(prm_key);
		iv = System.Text.Encoding.UTF8.GetBytes(prm_iv);

		// 文字列をバイト型配列に変換する
		ICryptoTransform decryptor = rijndael.CreateDecryptor(key, iv);

		byte[] dec = System.Convert.FromBase64String(prm_text_to_decrypt);

		// With zero padding the plaintext fills the ciphertext's full length, so a buffer of that
		// size holds it. The trailing zero bytes are trimmed after decoding, and any NUL
		// characters at the end of the original text are removed with them.
		byte[] fromEncrypt = new byte[dec.Length];
		//バイト型配列を複合化する
		MemoryStream msDecrypt = new MemoryStream(dec);
		CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read);

		csDecrypt.Read(fromEncrypt, 0, fromEncrypt.Length);

		//復号化したbyte型配列を文字列に変換して返す
		return System.Text.Encoding.UTF8.GetString(fromEncrypt).TrimEnd('\0');
	}

	#endregion

}
