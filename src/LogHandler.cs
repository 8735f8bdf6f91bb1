/*
 * Writes every Unity log message to a file under the persistent data path and detects sessions
 * that ended without a clean finish. On Start it keeps the previous run's log as the last log and
 * checks that run's start and finish mark files. It then opens a new log and subscribes to
 * Application.logMessageReceived. The finish mark is written on pause and on destroy, and the
 * start mark is rewritten on resume. A start mark without a finish mark therefore means the app
 * stopped without pausing or being destroyed.
 */
using System;
using System.IO;
using Kiss;
using Kiss.Statistics;
using UnityEngine;

public class LogHandler : MonoBehaviour {

    [SerializeField]
    private string _logFilePath;
    [SerializeField]
    private string _lastLogFilePath;

    [SerializeField]
    private string _startupMarkFilePath;
    [SerializeField]
    private string _finishMarkFilePath;

    public bool enableExceptionsTrace;

    private FileStream _fileStream;
    private StreamWriter _streamWriter;
    
    private void Start()
    {
        // The order matters. The old log must be moved aside before StartLogWriting opens the same
        // path, and the marks must be checked before any new mark is written.
        TryStoreLastLog();
        CheckUnexpectedFinish();
        StartLogWriting();
    }

    private void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            StoreFinishMarkFile();
        }
        else
        {
            CheckStartMarkFile();
        }

    }

    private void OnDestroy()
    {
        StoreFinishMarkFile();
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Each entry is flushed at once, so lines written before a crash stay in the file.
        // Exceptions also go to the statistics service when enableExceptionsTrace is set.
        if(type == LogType.Exception)
        {
            _streamWriter.WriteLine(string.Format("{0} [Exception] {1} \n {2} \n", Time.realtimeSinceStartup, condition, stackTrace));

            if (enableExceptionsTrace)
            {
                Statistic.SendError(ErrorsKeys.exception, condition + "\n" + stackTrace);
            }
        }
        else
        {
            _streamWriter.WriteLine(string.Format("{0} [{1}] {2} \n {3} \n", Time.realtimeSinceStartup, type.ToString(), condition, stackTrace));
        }

        _streamWriter.Flush();
    }

    private void TryStoreLastLog()
    {
        string lastLogFile = Path.Combine(Application.persistentDataPath, _lastLogFilePath);
        string logFile = Path.Combine(Application.persistentDataPath, _logFilePath);


        // Deleting first is needed because File.Move fails when the target file already exists.
        if (File.Exists(lastLogFile))
        {
            File.Delete(lastLogFile);
        }

        if (File.Exists(logFile))
        {
            File.Move(logFile, lastLogFile);
        }
    }

    private void StartLogWriting()
    {
        string logFile = Path.Combine(Application.persistentDataPath, _logFilePath);

        // TryStoreLastLog has already moved the old file away, so OpenOrCreate normally starts a
        // fresh file here.
        _fileStream = new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        _streamWriter = new StreamWriter(_fileStream);

        Debug.Log("Writing log: " + logFile);

        _streamWriter.WriteLine("Started log " + DateTime.Now.ToString());

        Application.logMessageReceived += OnLog;
    }

    private void CheckStartMarkFile()
    {
        string markFile = Path.Combine(Application.persistentDataPath, _startupMarkFilePath);
        string finishFile = Path.Combine(Application.persistentDataPath, _finishMarkFilePath);

        if (File.Exists(markFile))
        {
            File.Delete(markFile);
        }

        if (File.Exists(finishFile))
        {
            File.Delete(finishFile);
        }

        File.WriteAllText(markFile, DateTime.Now.ToString());
    }

    private void StoreFinishMarkFile()
    {
        string finishFile = Path.Combine(Application.persistentDataPath, _finishMarkFilePath);

        if (File.Exists(finishFile))
        {
            File.Delete(finishFile);
        }

        File.WriteAllText(finishFile, DateTime.Now.ToString());
    }

    private void CheckUnexpectedFinish()
    {
        string markFile = Path.Combine(Application.persistentDataPath, _startupMarkFilePath);
        string finishFile = Path.Combine(Application.persistentDataPath, _finishMarkFilePath);

        if (File.Exists(markFile) && !File.Exists(finishFile))
        {
            Statistic.SendError(ErrorsKeys.unexpectedExit, string.Empty);
        }
    }
}
