using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Unpacks zip archives (downloaded level packs, Swrve resources) with SharpZipLib.
/// </summary>
public static class ZipUtility
{
    /// <summary>
    /// Writes every file of the archive under outFolder, keeping the folders inside the archive. A null or
    /// empty password opens an unprotected archive. Entries whose names would land outside outFolder
    /// ("../x") are skipped rather than extracted.
    /// </summary>
    public static void ExtractZipFile(string archivePath, string password, string outFolder)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            root += Path.DirectorySeparatorChar;

        using (ZipFile zip = new ZipFile(archivePath))
        {
            if (!string.IsNullOrEmpty(password))
                zip.Password = password;

            foreach (ZipEntry entry in zip)
            {
                if (!entry.IsFile)
                    continue;
                string target = Path.GetFullPath(Path.Combine(root, entry.Name));
                if (!target.StartsWith(root, StringComparison.Ordinal))
                    continue;
                string dir = Path.GetDirectoryName(target);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                byte[] buffer = new byte[4096];
                using (Stream input = zip.GetInputStream(entry))
                using (FileStream output = File.Create(target))
                {
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        output.Write(buffer, 0, read);
                }
            }
        }
    }
}
