/*
 * Writes log lines to numbered files in a folder, by default Unity's persistent data path. A new
 * file is started whenever an entry would push the current one past a size limit, keeping at most
 * MaxLogFiles files. LogHandler appends entries and flushes them in batches. After SafeDispose,
 * LogHandler does nothing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
namespace Logger {
    public class LogToFileWriter {
        const string LogFileIndexKey = "LogFileIndex";
        readonly string logPath = String.Empty;
        /// <summary>
        /// The writer is opened and a header is written during construction. MaxLogEntries is
        /// assigned only after the header has been written.
        /// </summary>
        public LogToFileWriter(string logFileName, int maxLogFileSize = 500000, int maxLogFiles = 2, string logPath = "", int maxLogEntries = 10) {
            MaxLogFiles = maxLogFiles;
            MaxLogFileSize = maxLogFileSize;
            this.logFileName = logFileName;
            if (string.IsNullOrEmpty(logPath)) this.logPath = Application.persistentDataPath;
            else this.logPath = logPath;
            // The index comes from PlayerPrefs, so a new session keeps appending to the file it
            // last used.
            currentLogFileIndex = PlayerPrefs.GetInt(LogFileIndexKey, 0);
            logWriter = GetLogWriter();
            var logInitializedString = String.Format("\r\n######### Log Initialized at {0} #########", DateTime.Now);
            logWriter.WriteLine(logInitializedString);
            logWriter.WriteLine(GetDeviceInfo());
            logWriter.Flush();
            MaxLogEntries = maxLogEntries;
        }
        public int MaxLogEntries { get; set; }
        public int MaxLogFileSize { get; set; }
        public int MaxLogFiles { get; set; }
        public static string GetDeviceInfo() {
            var info = String.Empty;
            info += String.Format("       OS: {0}\r\n", SystemInfo.operatingSystem);
            info += String.Format("   Device: {0}\r\n", SystemInfo.deviceModel);
            info += String.Format("Processor: {0}\r\n", SystemInfo.processorType);
            info += String.Format("   Memory: {0} Mb\r\n", SystemInfo.systemMemorySize);
            return info;
        }
        public void LogHandler(string lastLogEntry, bool flushImmediately) {
            if (null == logWriter) return;
            // The entry is measured as UTF-16 bytes and added to the stream length. If the sum
            // passes MaxLogFileSize, the file is rotated first, so the entry lands in the new
            // file.
            var byteSizeOfLastEntry = Encoding.Unicode.GetByteCount(lastLogEntry);
            long currentSize = logWriter.BaseStream.Length;
            if (currentSize + byteSizeOfLastEntry > MaxLogFileSize) {
                IncreaseLogFileIndex();
            }
            logWriter.WriteLine(lastLogEntry);
            logEntriesCounter++;
            // With the default MaxLogEntries of 10, the counter must reach 11, so unforced entries
            // flush in groups of 11.
            if (logEntriesCounter > MaxLogEntries || flushImmediately) {
                logWriter.Flush();
                logEntriesCounter = 0;
            }
        }
        public void SafeDispose() {
            if (null == logWriter) return;
            try {
                logWriter.Flush();
                logWriter.Dispose();
                logWriter = null;
            }
            catch (Exception) {
                // The writer is nulled even when flushing throws, so later LogHandler calls return
                // early.
                logWriter = null;
            }
        }
        public string GetCurrentLogFilePath() {
            return GetLogPath(currentLogFileIndex);
        }
        public List<string> GetLogFilePaths() {
            var paths = new List<string>();
            // Returns paths for files 0 through the current index, oldest first, because rotation
            // shifts older files toward index 0.
            for (int i = 0; i <= currentLogFileIndex; i++) {
                paths.Add(GetLogPath(i));
            }
            return paths;
        }
        StreamWriter GetLogWriter() {
            // Append mode creates a missing file, and ReadWrite sharing lets others open it
            // meanwhile.
            var fileStream = new FileStream(GetLogPath(currentLogFileIndex), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            StreamWriter writer = new StreamWriter(fileStream);
            return writer;
        }
        string GetLogPath(int _logFileIndex) {
            var nameWithIndex = string.Format("{0}_{1}", _logFileIndex, logFileName);
            return Path.Combine(logPath, nameWithIndex);
        }
        /// <summary>
        /// With MaxLogFiles 2, overflowing file 1 raises the index to 2, the limit. File 0 is
        /// deleted, file 1 is renamed to 0, the index returns to 1, and a fresh file 1 opens.
        /// </summary>
        void IncreaseLogFileIndex() {
            SafeDispose();
            logEntriesCounter = 0;
            currentLogFileIndex++;
            if (currentLogFileIndex == MaxLogFiles) {
                for (int i = 0; i < MaxLogFiles; i++) {
                    var path = GetLogPath(i);
                    if (File.Exists(path)) {
                        if (i == 0) {
                            File.Delete(path);
                        }
                        else {
                            var prevPath = GetLogPath(i - 1);
                            File.Move(path, prevPath);
                        }
                    }
                }
                currentLogFileIndex = MaxLogFiles - 1;
            }
            PlayerPrefs.SetInt(LogFileIndexKey, currentLogFileIndex);
            logWriter = GetLogWriter();
            logWriter.WriteLine("######### Log file overfilled; index: {0} at {1} #########", currentLogFileIndex, DateTime.Now);
            logWriter.WriteLine(GetDeviceInfo());
        }
        readonly string logFileName;
        int currentLogFileIndex;
        int logEntriesCounter;
        StreamWriter logWriter;
    }
}
