/*
 * Subclass of the MD5 base class adding only a parameterless constructor.
 */
using System.Security.Cryptography;

namespace SolneLia.Utilities.Silverlight
{
	public class MD5CryptoServiceProvider : MD5
	{
		public MD5CryptoServiceProvider()
		{
		}
	}
}
