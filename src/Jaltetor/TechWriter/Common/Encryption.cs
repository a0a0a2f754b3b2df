/*
 * Turns strings into Base64 text of DES ciphertext and back, using one fixed 8-byte key that also
 * serves as the IV, so equal inputs always give equal output. Encrypt and Decrypt must share that
 * key, and Decrypt reports bad input as null rather than throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Jaltetor.TechWriter.Common
{
	/// <summary>
	/// Summary description for Encryption.
	/// </summary>
	public class Encryption
	{
		/// <summary>
		/// Eight ASCII bytes, the size DES expects for both the key and the IV.
		/// </summary>
		private static byte[] key = Encoding.ASCII.GetBytes("CHANGEME");

    public static string Encrypt(string originalString)
    {
      DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
      MemoryStream memoryStream = new MemoryStream();
      CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(key, key), CryptoStreamMode.Write);
      StreamWriter writer = new StreamWriter(cryptoStream);
      writer.Write(originalString);
      // Pushes the characters buffered by the writer, encoded as UTF-8 by StreamWriter's default,
      // into the cipher before the final block is padded.
      writer.Flush();
      cryptoStream.FlushFinalBlock();
      writer.Flush();
      // GetBuffer can be longer than the data written, so Length bounds the bytes that are
      // encoded.
      return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
    }

    public static string Decrypt(string cryptedString)
    {
      try
      {
        DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
        MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(cryptedString));
        CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(key, key), CryptoStreamMode.Read);
        StreamReader reader = new StreamReader(cryptoStream);
        return reader.ReadToEnd();
      }
      catch (System.FormatException) { }
      catch (System.IO.IOException) { }
      catch (System.Security.Cryptography.CryptographicException) { }
      // Reached when the input is not Base64 or fails the padding check on decryption; a null
      // argument still throws.
      return null;
    }
  }
}
