using System;
using System.IO;

// Reads the game's data files. They live in the Resources folder beside the build output (the
// folder Resources.Load reads) and are named as Resources names them: a path without extension.
public static class sysFile
{
	// Returns the bytes of the file name and their count in len, or null and 0 when there is no
	// such file. Unless japan, the English copy ("e" before the file name, as "eset_000") is
	// taken when there is one.
	public static byte[] fread_buff(string name, out int len, bool japan)
	{
		byte[] buf = null;
		len = 0;
		if (string.IsNullOrEmpty(name)) {
			return null;
		}
		if (!japan) {
			string dir = Path.GetDirectoryName(name);
			string e_name = "e" + Path.GetFileName(name);
			buf = read_file(string.IsNullOrEmpty(dir) ? e_name : dir + "/" + e_name);
		}
		if (buf == null) {
			buf = read_file(name);
		}
		if (buf == null) {
			return null;
		}
		len = buf.Length;
		return buf;
	}

	// An exact file name without extension first, then one that differs only in case.
	private static byte[] read_file(string name)
	{
		string dir = Path.Combine(AppContext.BaseDirectory + "Resources/", Path.GetDirectoryName(name) ?? "");
		string base_name = Path.GetFileName(name);
		if (!Directory.Exists(dir) || base_name.Length == 0) {
			return null;
		}
		string[] files = Directory.GetFiles(dir);
		Array.Sort(files, StringComparer.Ordinal);
		for (int pass = 0; pass < 2; pass++) {
			StringComparison cmp = pass == 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			foreach (string file in files) {
				if (string.Equals(Path.GetFileNameWithoutExtension(file), base_name, cmp)) {
					return File.ReadAllBytes(file);
				}
			}
		}
		return null;
	}
}
