using System.Text;

namespace SolneLia.Utilities.Silverlight
{
	/// <summary>
	/// MD5 hashing, which Silverlight lacks; the platform's MD5 does the work here.
	/// </summary>
	public class MD5
	{
		/// <summary>
		/// Hashes a string's UTF-8 bytes and returns the digest as lowercase hex
		/// </summary>
		public static string GetMd5String(string value)
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(value));
			StringBuilder hex = new StringBuilder();
			foreach (byte b in hash)
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}
	}
}
