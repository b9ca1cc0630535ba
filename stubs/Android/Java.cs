// Stand-in for Java.Lang, Java.IO, Java.Net and Java.Text (Mono.Android's Java bindings), doing
// the work on System.IO and System.Diagnostics.Process with Java's rules (File.Mkdir only makes the
// last level, Delete refuses a non-empty folder, a PrintWriter ignores use after Close, ...).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SIO = System.IO;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class String : Object { }

    public static class Long
    {
        /// <summary>
        /// Bad or out-of-range text throws FormatException or OverflowException here, not Java's
        /// NumberFormatException.
        /// </summary>
        public static long ParseLong(string s) => long.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
    }

    public static class Character
    {
        public static bool IsUpperCase(char ch) => char.IsUpper(ch);
        public static char ToUpperCase(char ch) => char.ToUpperInvariant(ch);
    }

    public sealed class StringBuffer : Object
    {
        readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();
        public StringBuffer Append(string str) { lock (sb) sb.Append(str ?? "null"); return this; }
        public override string ToString() { lock (sb) return sb.ToString(); }
    }

    public class Runtime : Object
    {
        static readonly Runtime runtime = new Runtime();
        public static Runtime GetRuntime() => runtime;

        // As in Java the child gets its own pipes (drained here), not the host's console.
        public Process Exec(string[] cmdarray)
        {
            var start = new System.Diagnostics.ProcessStartInfo(cmdarray[0])
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in cmdarray.Skip(1)) start.ArgumentList.Add(a);
            System.Diagnostics.Process p;
            try { p = System.Diagnostics.Process.Start(start); }
            catch (System.ComponentModel.Win32Exception e) { throw new global::Java.IO.IOException("Cannot run program \"" + cmdarray[0] + "\": " + e.Message, e); }
            _ = p.StandardOutput.BaseStream.CopyToAsync(SIO.Stream.Null);
            _ = p.StandardError.BaseStream.CopyToAsync(SIO.Stream.Null);
            return new Process(p);
        }
    }

    public class Process : Object
    {
        readonly System.Diagnostics.Process p;
        internal Process(System.Diagnostics.Process p) { this.p = p; }
        public async Task<int> WaitForAsync() { await p.WaitForExitAsync(); return p.ExitCode; }
        // Ends the child if it still runs and closes its pipes.
        public void Destroy()
        {
            if (!p.HasExited) p.Kill();
            p.Dispose();
        }
    }
}

namespace Java.IO
{
    public class IOException : Exception
    {
        public IOException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class File : Java.Lang.Object
    {
        /// <summary>
        /// Always "/" here, where Java uses the platform's separator, such as "\" on Windows.
        /// </summary>
        public static readonly string Separator = "/";
        static readonly DateTime Epoch = DateTime.UnixEpoch;
        static readonly long MaxMillis = (long)(DateTime.MaxValue - Epoch).TotalMilliseconds;

        // Java drops repeated and trailing separators.
        public File(string pathname)
        {
            var p = Regex.Replace(pathname, "/+", "/");
            Path = p.Length > 1 && p.EndsWith("/") ? p[..^1] : p;
        }

        public string Path { get; }
        public string AbsolutePath => SIO.Path.IsPathRooted(Path) ? Path : SIO.Path.Combine(SIO.Directory.GetCurrentDirectory(), Path);
        bool IsFile => SIO.File.Exists(Path);
        bool IsDir => SIO.Directory.Exists(Path);

        public bool Exists() => IsFile || IsDir;
        public long Length() => IsFile ? new SIO.FileInfo(Path).Length : 0;
        public long LastModified() => Exists() ? (long)(SIO.File.GetLastWriteTimeUtc(Path) - Epoch).TotalMilliseconds : 0;

        // As in Java, a time past what the file system keeps is clamped by it, not refused.
        public bool SetLastModified(long time)
        {
            // A negative time gives a date before 1970 here, where Java throws
            // IllegalArgumentException.
            try { SIO.File.SetLastWriteTimeUtc(Path, time >= MaxMillis ? DateTime.MaxValue : Epoch.AddMilliseconds(time)); return true; }
            catch (Exception) { return false; }
        }

        public bool Mkdir()
        {
            if (Exists() || !SIO.Directory.Exists(SIO.Path.GetDirectoryName(AbsolutePath))) return false;
            try { SIO.Directory.CreateDirectory(Path); return true; } catch (Exception) { return false; }
        }

        public bool Mkdirs()
        {
            if (Exists()) return false;
            try { SIO.Directory.CreateDirectory(Path); return true; } catch (Exception) { return false; }
        }

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            try { new SIO.FileStream(Path, SIO.FileMode.CreateNew).Dispose(); return true; }
            catch (Exception e) when (e is SIO.IOException || e is UnauthorizedAccessException) { throw new IOException(e.Message, e); }
        }

        public bool Delete()
        {
            try
            {
                if (IsFile) SIO.File.Delete(Path);
                else if (IsDir && !SIO.Directory.EnumerateFileSystemEntries(Path).Any()) SIO.Directory.Delete(Path);
                else return false;
                return true;
            }
            catch (Exception) { return false; }
        }

        public File[] ListFiles() => IsDir ? SIO.Directory.GetFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null;

        internal static SIO.FileStream Open(string path, SIO.FileMode mode, SIO.FileAccess access)
        {
            try { return new SIO.FileStream(path, mode, access, SIO.FileShare.ReadWrite | SIO.FileShare.Delete, access == SIO.FileAccess.Read ? 0 : 4096); }
            catch (Exception e) when (e is SIO.IOException || e is UnauthorizedAccessException) { throw new IOException(path + ": " + e.Message, e); }
        }
    }

    public class FileOutputStream : Java.Lang.Object { }

    public class Writer : Java.Lang.Object
    {
        readonly SIO.TextWriter w;
        bool closed;
        internal Writer(SIO.TextWriter w) { this.w = w; }
        protected Writer(Writer inner) { w = inner.w; }
        internal static Encoding Charset(string name) { var e = Encoding.GetEncoding(name); return e is UTF8Encoding ? new UTF8Encoding(false) : e; }

        /// <summary>
        /// Every writer here ignores Write and Flush after Close; in Java only a PrintWriter does,
        /// and other writers throw IOException.
        /// </summary>
        public void Write(string str) { if (!closed) w.Write(str); }
        public void Flush() { if (!closed) w.Flush(); }
        public void Close() { if (!closed) w.Dispose(); closed = true; }
    }

    public class OutputStreamWriter : Writer
    {
        public OutputStreamWriter(SIO.Stream @out, string charsetName) : base(new SIO.StreamWriter(@out, Charset(charsetName))) { }
    }

    public class FileWriter : OutputStreamWriter
    {
        public FileWriter(string fileName, bool append)
            : base(File.Open(fileName, append ? SIO.FileMode.Append : SIO.FileMode.Create, SIO.FileAccess.Write), "UTF-8") { }
    }

    public class BufferedWriter : Writer
    {
        public BufferedWriter(Writer @out) : base(@out) { }
    }

    public class PrintWriter : Writer
    {
        public PrintWriter(Writer @out) : base(@out) { }
        // Opening by name truncates (or creates) the file at once.
        public PrintWriter(string fileName, string csn) : base(new OutputStreamWriter(File.Open(fileName, SIO.FileMode.Create, SIO.FileAccess.Write), csn)) { }

        public void Println(string x) => Write(x + "\n");
        public Task PrintlnAsync(string x) { Println(x); return Task.CompletedTask; }
    }

    public class Reader : Java.Lang.Object
    {
        internal readonly SIO.TextReader R;
        internal Reader(SIO.TextReader r) { R = r; }
        protected Reader(Reader inner) { R = inner.R; }
        public void Close() => R.Dispose();
    }

    public class FileReader : Reader
    {
        public FileReader(string fileName) : base(new SIO.StreamReader(File.Open(fileName, SIO.FileMode.Open, SIO.FileAccess.Read), new UTF8Encoding(false))) { }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader @in) : base(@in) { }
        public string ReadLine() => R.ReadLine();
    }

    // Unbuffered, like Java's: after Seek(0) a /proc file is read afresh.
    public class RandomAccessFile : Java.Lang.Object
    {
        readonly SIO.FileStream fs;
        /// <summary>
        /// Any mode other than "r" opens the file read-write. Unlike Java's "rw", this does not
        /// create a missing file: it throws IOException.
        /// </summary>
        public RandomAccessFile(string name, string mode) { fs = File.Open(name, SIO.FileMode.Open, mode == "r" ? SIO.FileAccess.Read : SIO.FileAccess.ReadWrite); }

        // Bytes are read as Latin-1 characters up to \n, \r or \r\n; null at the end of the file.
        public string ReadLine()
        {
            var line = new System.Text.StringBuilder();
            int b;
            while ((b = fs.ReadByte()) >= 0 && b != '\n')
            {
                if (b == '\r') { if (fs.ReadByte() is int n && n != '\n' && n >= 0) fs.Position--; break; }
                line.Append((char)b);
            }
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        public void Seek(long pos) => fs.Position = pos;
        public void Close() => fs.Dispose();
    }
}

// OpenAppService imports these namespaces without using anything in them.
namespace Java.Net { class Unused { } }
namespace Java.Text { class Unused { } }
