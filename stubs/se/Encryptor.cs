// Stand-in for the maker's encryptor se.exe. Run in bin with the text as its one argument, it
// writes the text encrypted with AES under this stand-in's own key, random IV first, Base64
// encoded and with no newline, to cpr.dccu there, and exits with 0.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Stubs
{
	public class Encryptor
	{
		public static int Main(string[] args)
		{
			byte[] plain = Encoding.UTF8.GetBytes((args.Length > 0) ? args[0] : "");
			using(Aes aes = Aes.Create())
			{
				aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("stand-in encryptor key"));
				aes.GenerateIV();
				byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
				byte[] output = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(output, 0);
				cipher.CopyTo(output, aes.IV.Length);
				File.WriteAllText("cpr.dccu", Convert.ToBase64String(output));
			}
			return 0;
		}
	}
}
