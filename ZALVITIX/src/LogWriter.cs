/*
 * Sends log messages to Unity's console at a severity chosen from the log level and, when asked,
 * appends them to a per-day text file under the application's persistent data folder. The
 * constructor creates the folder and opens the file for appending. If opening fails, the error
 * goes to the console and file output is skipped, because every write checks the writer for null.
 * Release closes the writer and stream. One static lock serialises writes and release across all
 * instances.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>  
/// 仅支持输出日志到文件  
/// </summary>  
public class LogWriter
{
    private string _logPath = Application.persistentDataPath + "/Log/";
    private string _logFileName = "Log_{0}.txt";
    private string _logFilePath;
    private FileStream _fs;
    private StreamWriter _sw;
    private static readonly object _locker = new object();
    private Action<string, E_LogLevel, bool, bool> _logWriter;

    public LogWriter()
    {
        if (!Directory.Exists(_logPath))
            Directory.CreateDirectory(_logPath);

        // The date is formatted as yyyyMMdd, so every instance created on the same day appends to
        // the same file.
        _logFilePath = _logPath + string.Format(_logFileName, DateTime.Today.ToString("yyyyMMdd"));
        try
        {
            _logWriter = Write;
            // FileShare.ReadWrite lets other handles, including another instance's, open this file
            // while this stream holds it.
            _fs = new FileStream(_logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _sw = new StreamWriter(_fs);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    public void Release()
    {
        lock (_locker)
        {
            if (_sw != null)
            {
                _sw.Close();
                _sw.Dispose();
            }

            if (_fs != null)
            {
                _fs.Close();
                _fs.Dispose();
            }

        }

    }

    public void WriteLog(string msg, E_LogLevel level, bool writeEditorLog, bool writeFile)
    {
        _logWriter(msg, level, writeEditorLog, writeFile);
    }

    private void Write(string msg, E_LogLevel level, bool writeEditorLog, bool writeFile)
    {
        lock (_locker)
        {
            try
            {
                if (writeEditorLog)
                {
                    switch (level)
                    {
                        case E_LogLevel.DEBUG:
                        case E_LogLevel.INFO:
                            Debug.Log(msg);
                            break;
                        case E_LogLevel.WARNING:
                            Debug.LogWarning(msg);
                            break;
                        case E_LogLevel.ERROR:
                        case E_LogLevel.EXCEPTION:
                        case E_LogLevel.CRITICAL:
                            Debug.LogError(msg);
                            break;
                        default:
                            break;
                    }

                }

                if (_sw != null)
                {
                    if (writeFile)
                    {
                        _sw.WriteLine(msg);
                        // Flushing after each line puts each message on disk at once instead of
                        // leaving it in the writer's buffer.
                        _sw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
            
        }
    }
}
