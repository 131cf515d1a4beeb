/*
 * Splits a key string into groups of four characters joined by dashes (ABCDEFGH becomes
 * ABCD-EFGH), then trims the dash left after the last full group.
 */
using System.Text;
using System.Linq;

namespace BeldaLix
{
	public class KeyReadability
	{
		public static string MakeReadableKey (string inputKey)
		{
			string genKey = inputKey;
			
			StringBuilder sbKey = new StringBuilder ();
			
			char[] cc = genKey.ToCharArray ();
			int cnt = 0;
			
			foreach (char c in cc)
			{
				sbKey.Append (c);
		
				cnt ++;
				if (cnt % 4 == 0)
				{
					sbKey.Append ('-');
				}
			}
			
			return sbKey.ToString ().Trim ("-".ToCharArray ());
		}
	}
}
