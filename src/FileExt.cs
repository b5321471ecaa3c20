/*
 * Writes lines to a file, creating or overwriting it. A newline follows every line but the last,
 * so no trailing line break is left.
 */
using System;
using System.IO;

public static class FileExt
{
    public static void WriteAllLinesBetter(string path, params string[] lines)
    {
        if (path == null)
            throw new ArgumentNullException("path");
        if (lines == null)
            throw new ArgumentNullException("lines");

        using (FileStream stream = File.Create(path))
        using (StreamWriter writer = new StreamWriter(stream))
        {
            // An empty array gives an empty file. For "a" and "b", it writes a, a newline, then b.
            if (lines.Length > 0)
            {
                for (int i = 0; i < lines.Length - 1; i++)
                    writer.WriteLine(lines[i]);

                writer.Write(lines[lines.Length - 1]);
            }
        }
    }
}
