using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace WelriVio.Utility
{
    /// <summary>
    /// Appends lines to "{fileName}{id}.txt" in a folder; once the current file has passed
    /// maxFileSize the next id is started and files more than maxFiles ids older are deleted
    /// (the Android counterpart of WelriVio.Utility.Win's StorageFolder appender, on System.IO).
    /// </summary>
    public sealed class RotatingFileAppender : ITextAppender
    {
        private readonly string _folder;
        private readonly string _fileName;
        private readonly long _maxFileSize;
        private readonly int _maxFiles;
        private readonly Regex _fileIdRegex;
        private StreamWriter _writer;

        public RotatingFileAppender(string folder, string fileName, long maxFileSize, int maxFiles)
        {
            _folder = folder;
            _fileName = fileName;
            _maxFileSize = maxFileSize;
            _maxFiles = maxFiles;
            _fileIdRegex = new Regex("^" + Regex.Escape(fileName) + "(?<id>\\d+)\\.txt$");
        }

        public void AppendLine(string line, bool flush)
        {
            if (_folder == null)
                return;
            var writer = GetWriter();
            writer.WriteLine(line);
            // Each line reaches the file at once (as WelriVio.Utility.Win's appender stores each line), so a bug
            // report reads the session so far; a flush also puts it on the disk.
            if (flush)
                ((FileStream)writer.BaseStream).Flush(true);
        }

        private StreamWriter GetWriter()
        {
            if (_writer == null || _writer.BaseStream.Length > _maxFileSize)
            {
                _writer?.Dispose();
                _writer = null;
                Directory.CreateDirectory(_folder);
                var path = Path.Combine(_folder, _fileName + PrepareLogId() + ".txt");
                _writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), new UTF8Encoding(false)) { AutoFlush = true };
            }
            return _writer;
        }

        private int PrepareLogId()
        {
            var files = Directory.GetFiles(_folder)
                .Select(path => (path, match: _fileIdRegex.Match(Path.GetFileName(path))))
                .Where(f => f.match.Success)
                .Select(f => (f.path, id: int.Parse(f.match.Groups["id"].Value)))
                .ToList();
            if (files.Count == 0)
                return 0;
            var newest = files.Max(f => f.id);
            if (new FileInfo(files.First(f => f.id == newest).path).Length > _maxFileSize)
                newest++;
            foreach (var file in files.Where(f => f.id <= newest - _maxFiles))
                File.Delete(file.path);
            return newest;
        }

        public void Dispose()
        {
            _writer?.Dispose();
            _writer = null;
        }
    }
}
