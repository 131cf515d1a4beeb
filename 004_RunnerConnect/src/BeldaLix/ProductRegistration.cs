/*
 * Builds a 24-character registration key by hashing a string composed from product name, machine
 * id and custom info with SHA-1, keeping the start of the uppercase hex digest and swapping some
 * digits for letters. IsProductRegistered compares that key with a supplied pass key as an exact,
 * case-sensitive string match. IsValidMachineId separately checks a machine id's length and
 * characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace BeldaLix
{
	/**
	 * @brief Check if product is registered with correct user key
	 */
	public class ProductRegistration
	{
		public static bool IsProductRegistered (string passKey, string productName, string machineId, string customProductInfo)
		{
			// The custom info fills {2} three times, so the same product and machine with
			// different custom info produce a different key.
			string inputID = GetRegistrationKey (string.Format ("#{2}{0}calc{1}{2}and{2}!", productName, machineId, customProductInfo));
			
			return (passKey == inputID);
		}
		
		public static string GetRegistrationKey (string checkString)
		{
			string hash = GetSHA1Hash (checkString);
			
			StringBuilder sb = new StringBuilder ();
			
			foreach (char c in hash.ToCharArray())
			{
				// Only the first 24 of the 40 hex digits are kept, with 0, 1, E and F turned into
				// X, L, R and T; for example, a digest starting 0F1E3 gives XTLR3.
				if (sb.Length < 24)
				{
					if (c == '0')
					{
						sb.Append ('X');
					}
					else if (c == '1')
					{
						sb.Append ('L');
					}
					else if (c == 'E')
					{
						sb.Append ('R');
					}
					else if (c == 'F')
					{
						sb.Append ('T');
					}
					else
						sb.Append (c);
				}
				else
					break;
			}
			
			return sb.ToString ().ToUpper ();
		}
		
		/// <summary>
		/// Requires exactly 32 characters; the first four are not checked against the excluded
		/// character set.
		/// </summary>
		public static bool IsValidMachineId (string machineId)
		{
			// Check len
			if (machineId.Length == 32)
			{
				// Check chars
				if (machineId.Substring (4).ToUpper ().IndexOfAny ("01EVXZOIYTQ?^=)(/&%$£;:_.,".ToCharArray ()) < 0)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public static string GetSHA1Hash (string input)
		{
			SHA1CryptoServiceProvider cryptoTransformSHA1 = new SHA1CryptoServiceProvider ();
			byte[] utf8EncoderBytes  = System.Text.Encoding.UTF8.GetBytes(input);      
			utf8EncoderBytes = cryptoTransformSHA1.ComputeHash(utf8EncoderBytes);

			StringBuilder sb = new StringBuilder();
			foreach (var b in utf8EncoderBytes)
				sb.Append(b.ToString("x2").ToUpper());

			return sb.ToString();
		}
    }
}
