/*
 * Declares a display logger that also exposes the storage file it writes to.
 */
namespace WelriVio.Utility;

using System;
using Windows.Storage;

[CLSCompliant(false)]
public interface IFileDisplayLogger : IDisplayLogger
{
    StorageFile LogFile { get; set; }
}
