using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Flickr2Frame
{
	/// <summary>
	/// StringEncryption provides functions for encryption and 
	/// decryption of strings in ASCII.
	/// </summary>
	public class StringEncryption
	{
		/// <summary>
		/// Encrypt passed in string based on given KEY
		/// </summary>
		/// <param name="str">String to encrypt</param>
		/// <param name="eightCharKey">Encryption key</param>
		/// <returns>Encrypted string</returns>
		public String Encrypt(String str, String eightCharKey) 
		{
			try
			{                
				Byte[] bytes = System.Text.Encoding.ASCII.GetBytes(str);
			
				//This is our encryption method
				DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
	
				//Set a secret key for the encryption
				DES.Key =  System.Text.Encoding.ASCII.GetBytes(eightCharKey); 
				DES.IV = System.Text.Encoding.ASCII.GetBytes(eightCharKey);
	
				MemoryStream memStream = new MemoryStream();
	
				//Creating a CryptoStream
				CryptoStream encrStream = null;
	
				encrStream = new CryptoStream(memStream, DES.CreateEncryptor(), CryptoStreamMode.Write);
	
				//Writing data to CryptoStream	
				encrStream.Write(bytes, 0, str.Length);
				encrStream.FlushFinalBlock();
	
				encrStream.Close();	

				//Set BASE 64 string to encrypted string value
				return Convert.ToBase64String(memStream.ToArray());
			}
			catch (Exception Exc)
			{
				//Return Exception
				return Exc.Message;
			}
		}
		
		/// <summary>
		/// Decrypt passed in string based on given KEY
		/// </summary>
		/// <param name="encryptedStr">String to decrypt</param>
		/// <param name="eightCharKey">Decryption key</param>
		/// <returns>Decrypted string</returns>
		public String Decrypt(String encryptedStr, String eightCharKey) 
		{
			try
			{				
				//Convert BASE 64 string to Byte Array
				Byte[] bytes = Convert.FromBase64String(encryptedStr);

				//Read from Byte array to MemoryStream
				MemoryStream memStream = new MemoryStream(bytes, 0, bytes.Length);
	
				//This is our decryption method
				DESCryptoServiceProvider DES = new DESCryptoServiceProvider() ;
	
				//Set a secret key for the decryption
				DES.Key = System.Text.Encoding.ASCII.GetBytes(eightCharKey);
				DES.IV = System.Text.Encoding.ASCII.GetBytes(eightCharKey);
	
				//Creating a CryptoStream
				CryptoStream encrStream = null;
	
				encrStream = new CryptoStream(memStream, DES.CreateDecryptor(), CryptoStreamMode.Read);

				//Read in string value from CryptoStream
				StreamReader Reader = new StreamReader(encrStream);
	
				//Return unencrypted string value
				return Reader.ReadToEnd();
			}
			catch (Exception)
			{
				//Pass the failure on, so that no message is taken for the value
				throw;
			}
		}
	}
}
