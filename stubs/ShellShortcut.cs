// Stand-in for the shell-link sample class, whose original wraps Windows' shell-link COM object,
// which Mono lacks. It reads the link's target, the LinkInfo's LocalBasePath, out of the .lnk
// file's bytes.
using System;
using System.IO;
using System.Text;

namespace RenveRel.Samples.ShellLink
{
	public class ShellShortcut : IDisposable
	{
		private const int HasLinkTargetIDList = 0x1;
		private const int HasLinkInfo = 0x2;

		private string path;

		public ShellShortcut(string linkPath)
		{
			byte[] bytes = File.ReadAllBytes(linkPath);
			int flags = BitConverter.ToInt32(bytes, 0x14);
			// The header's first field is its own size; the optional ID list follows it.
			int offset = BitConverter.ToInt32(bytes, 0);
			if ((flags & HasLinkTargetIDList) != 0)
				offset += 2 + BitConverter.ToUInt16(bytes, offset);
			if ((flags & HasLinkInfo) != 0)
			{
				int start = offset + BitConverter.ToInt32(bytes, offset + 16);
				int end = Array.IndexOf(bytes, (byte)0, start);
				path = Encoding.Default.GetString(bytes, start, end - start);
			}
		}

		public string Path
		{
			get { return path; }
		}

		public void Dispose()
		{
		}
	}
}
