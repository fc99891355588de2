using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace secure
{
	/// <summary>
	/// Encryption of the .lmx files: the definition files and the saved codeplugs.
	/// </summary>
	public interface ISecure
	{
		void DecryptFile(string sEncryptedFilePath, ref string sPlainText, byte[] abKey, byte[] abIV);
		void DecryptFile(byte[] abEncrypted, ref byte[] abPlain, byte[] abKey, byte[] abIV);
		void EncryptFile(byte[] abPlain, ref byte[] abEncrypted, byte[] abKey, byte[] abIV);
	}

	/// <summary>
	/// TripleDES-CBC with PKCS7 padding, under the key and IV that each caller passes. The key is
	/// handed to CreateEncryptor/CreateDecryptor, because the Key property refuses weak keys.
	/// </summary>
	public class CEncodeDecode : ISecure
	{
		public CEncodeDecode()
		{
		}

		/// <summary>
		/// Reads and decrypts the file; the plain text is UTF-8.
		/// </summary>
		public void DecryptFile(string sEncryptedFilePath, ref string sPlainText, byte[] abKey, byte[] abIV)
		{
			byte[] abPlain = null;
			DecryptFile(File.ReadAllBytes(sEncryptedFilePath), ref abPlain, abKey, abIV);
			sPlainText = Encoding.UTF8.GetString(abPlain);
		}

		public void DecryptFile(byte[] abEncrypted, ref byte[] abPlain, byte[] abKey, byte[] abIV)
		{
			using (TripleDES tdes = TripleDES.Create())
			using (ICryptoTransform ictDecryptor = tdes.CreateDecryptor(abKey, abIV))
			{
				abPlain = ictDecryptor.TransformFinalBlock(abEncrypted, 0, abEncrypted.Length);
			}
		}

		/// <summary>
		/// Replaces abEncrypted with the cipher text, which is longer than the plain text.
		/// </summary>
		public void EncryptFile(byte[] abPlain, ref byte[] abEncrypted, byte[] abKey, byte[] abIV)
		{
			using (TripleDES tdes = TripleDES.Create())
			using (ICryptoTransform ictEncryptor = tdes.CreateEncryptor(abKey, abIV))
			{
				abEncrypted = ictEncryptor.TransformFinalBlock(abPlain, 0, abPlain.Length);
			}
		}
	}
}
