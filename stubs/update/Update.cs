// Stand-in for the maker's packager update.exe. Run in client/bin, it builds the package
// setup.exe there, a zip archive here: "-x <command.xml>" starts setup.exe afresh holding the
// command file, "-f <flash exe>", "-h <header>" and "-a <actions.txt>" add their file to it.
// A missing file or an unknown option exits with 1.
using System;
using System.IO;
using System.IO.Compression;

namespace Stubs
{
	public class Update
	{
		private const string m_Package = "setup.exe";

		public static int Main(string[] args)
		{
			if(args.Length != 2 || Array.IndexOf(new string[]{"-x", "-f", "-h", "-a"}, args[0]) < 0 || !File.Exists(args[1]))
			{
				Console.Error.WriteLine("usage: update -x|-f|-h|-a <existing file>");
				return 1;
			}
			if(args[0] == "-x")
			{
				File.Delete(m_Package);
			}
			using(ZipArchive zip = ZipFile.Open(m_Package, ZipArchiveMode.Update))
			{
				zip.CreateEntryFromFile(args[1], Path.GetFileName(args[1]));
			}
			return 0;
		}
	}
}
