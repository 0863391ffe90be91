/*
 * Appends text lines to a numbered series of files in one folder and keeps a single stream open
 * between writes. Before each write it checks whether the open file has passed the size limit; if
 * so, or if no file is open yet, it rotates. Rotation scans the folder for matching files, picks
 * the highest number and moves past it if that file is already too large. It then deletes files
 * numbered maxFiles or more below the chosen number and reopens the chosen file positioned at its
 * end. Every file operation blocks on the asynchronous storage call behind it.
 */
namespace WelriVio.Utility;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Windows.Storage;
using Windows.Storage.Streams;

/// <summary>
/// Initializes a new instance of the <see cref="RotatingFileAppender" /> class.
/// </summary>
/// <param name="folder">Folder where files will be saved.</param>
/// <param name="fileName">Name of the file without extension.</param>
/// <param name="maxFileSize">Maximum size in bytes.</param>
/// <param name="maxFiles">Maximum amount of files.</param>
[CLSCompliant(false)]
public sealed class RotatingFileAppender(StorageFolder folder, string fileName, ulong maxFileSize, int maxFiles) : ITextAppender, IDisposable
{
    /// <summary>
    /// With a file name of "Log" and an id of 3, this gives "Log3.txt".
    /// </summary>
    private const string FileFormat = "{0}{1}.txt";

    /// <summary>
    /// The lazy name group hands all trailing digits to the id group, so "Log12.txt" splits into
    /// name "Log" and id "12".
    /// </summary>
    private static readonly Regex FileIdRegex = new("^(?<name>.*?)(?<id>\\d+).txt*$");

    private readonly StorageFolder _folder = folder;
    private readonly string _fileName = fileName;
    private readonly ulong _maxFileSize = maxFileSize;
    private readonly int _maxFiles = maxFiles;

    /// <summary>
    /// Stays null until the first write and is reset during rotation. Dispose releases it.
    /// </summary>
    private IRandomAccessStream _stream;
    
    public void AppendLine(string line, bool flush)
    {
        // Without a folder, lines are dropped silently.
        if (this._folder != null)
        {
            var stream = this.GetLoggingStream();
            if (stream != null)
            {
                using (var dataWriter = new DataWriter(stream))
                {
                    dataWriter.WriteString(line);
                    dataWriter.WriteString(Environment.NewLine);
                    // Store moves the buffered text into the stream and blocks until it is done;
                    // flush additionally waits for it to reach storage.
                    dataWriter.StoreAsync().AsTask().Wait();
                    if (flush)
                    {
                        dataWriter.FlushAsync().AsTask().Wait();
                    }
                    // Detaching stops the writer's disposal from closing the shared stream, which
                    // later lines still need.
                    dataWriter.DetachStream();
                }
            }
        }
    }


    private IRandomAccessStream GetLoggingStream()
    {
        // The size is checked before writing, so a file can overshoot the limit by one line. With
        // a limit of 100, a size of 95 and a 20-byte line, the file reaches 115 and rotates on the
        // next call. A size exactly at the limit keeps the file.
        if (this._stream == null || this._stream.Size > this._maxFileSize)
        {
            if (this._stream != null)
            {
                // Flush
                this._stream.Dispose();
                this._stream = null;
            }

            var id = this.PrepareLogId();

            var fileName = string.Format(CultureInfo.CurrentCulture, FileFormat, this._fileName, ObjectConverter.ToString(id));
            var file = this._folder.CreateFileAsync(fileName, CreationCollisionOption.OpenIfExists).AsTask().Result;

            this._stream = file.OpenAsync(FileAccessMode.ReadWrite).AsTask().Result;
            // ReadWrite opens the stream at position 0, so seeking to the end makes new lines
            // append instead of overwrite.
            this._stream.Seek(this._stream.Size);
        }
        return this._stream;
    }

    private int PrepareLogId()
    {
        var logFiles = this.GetLogFiles();

        // With files 1 to 7, file 7 under the limit and maxFiles 5, newest is 7 and limit is 2, so
        // 1 and 2 are deleted. If file 7 were full, newest would be 8, and files 1 to 3 would be
        // deleted. With no files, id 0 is used.
        int newest = 0;
        var largest = false;
        foreach (var file in logFiles)
        {
            // The comparison is >=, so on equal ids the file listed later decides; only the
            // current candidate's size is read.
            if (file.Item2 >= newest)
            {
                newest = file.Item2;
                largest = file.Item1.GetBasicPropertiesAsync().AsTask().Result.Size > this._maxFileSize;
            }
        }

        if (largest)
        {
            newest++;
        }
        var limit = newest - this._maxFiles;
        foreach (var file in logFiles)
        {
            if (file.Item2 <= limit)
            {
                file.Item1.DeleteAsync().AsTask().Wait();
            }
        }

        return newest;
    }

    private List<Tuple<StorageFile, int>> GetLogFiles()
    {
        var task = this._folder.GetFilesAsync();
        var fileList = task.AsTask().Result;

        var result = new List<Tuple<StorageFile, int>>();
        foreach (var file in fileList)
        {
            var match = FileIdRegex.Match(file.Name);
            // Only files whose name part equals the configured name exactly belong to this series,
            // so other series in the same folder are neither counted nor deleted.
            if (match.Success && match.Groups["name"].Value == this._fileName)
            {
                var id = ObjectConverter.ToInt(match.Groups["id"].Value);
                result.Add(Tuple.Create(file, id));
            }
        }
        return result;
    }

    public void Dispose()
    {
        UsefulExtensions.ThreadSafeDispose(ref this._stream);
    }
}
