/*
 * Sends a fire-and-forget HTTP GET that reports a machine identifier, the product name and the
 * version. The work runs on the thread pool so the caller never waits, and any exception inside it
 * is swallowed.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;
using System.Security;
using System.Threading;


namespace BeldaLix
{
	public class ProductPinger
	{
		public ProductPinger()
		{
		}
		
		public void PingBeldaLixService(string productName, string productVersion, string productReleasePrefix){
			ThreadPool.QueueUserWorkItem( delegate {
			                 	try{
									string machIdentification = ProductMachineIdentification.Get32MachineIdentification(productReleasePrefix);
									string url = string.Format("http://pingservice.example/ProductPing.aspx?id={0}&product={1}&version={2}", machIdentification, this.UrlFriendly(productName), this.UrlFriendly(productVersion));
									
									HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
									HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
									resp.Close();
								}catch(Exception){}
			                 } );
		}
		
		private string UrlFriendly(string input){
			// Slashes, dots and spaces become underscores, so "3.3.52" turns into "3_3_52"; a null
			// input throws inside the worker and is swallowed there.
			return input.Replace("/", "_").Replace(".", "_").Replace(" ", "_");
		}
	}
}
