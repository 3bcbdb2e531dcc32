/*
 * Writes timestamped log lines to text files through one background thread per logger. Callers
 * enqueue preformatted entries under a lock on the queue, and the thread started by Start takes
 * them off in order, picks or rolls the file by each entry's timestamp, and writes it. In DAY mode
 * one file per calendar day is kept in LogFolder; in HOUR mode a folder per day holds one file per
 * clock hour. Each new day also queues a thread-pool pass that deletes files or day folders older
 * than BacupDay days. Dispose, application exit or finalization aborts the thread, and its abort
 * handler drains what is still queued.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace WELVOBEX.Framework
{

    /**
     * Logger 설정 파일(.XML) 예제
<?XML version="1.0" encoding="utf-8" ?>
<LoggerFactory xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Loggers>
    <Logger>
      <Name>DEFAULT</Name>
      <BacupDay>30</BacupDay>
      <Level>DEBUG</Level>
      <LogFolder>c:\\log</LogFolder>
      <LogMode>DAY</LogMode> <!--DAY 시 각 로그들이 하루만큼 파일을 유지하며, HOUR시 날짜별 폴더 하위에 로그 파일이 한시간단위로 분리됨 -->
      <LogTitle>TMON</LogTitle> <!--로그파일명에 사용될 타이틀명 LogMode가 DAY시, 로그명은 -> TMON_2006-09-21.LOG -->
    </Logger>
    <Logger>
      <Name>ERROR_LOG</Name>
      <BacupDay>30</BacupDay>
      <Level>DEBUG</Level>
      <LogFolder>c:\\log\\error</LogFolder>
      <LogMode>DAY</LogMode>
      <LogTitle>E_LOG</LogTitle>
    </Logger>
  </Loggers>
</LoggerFactory>
     */


    /// <summary>
    /// 자동으로 백업 및 초기화기능을 포함하는 로거객체
    /// 로그의 성명령어별 로그 순서 보장
    /// </summary>
    public class Logger : IDisposable
    {
        /// <summary>
        /// Level filtering compares these values in declaration order, DEBUG lowest and ERROR
        /// highest, so a logger accepts every call at or above its Level.
        /// </summary>
        public enum eLevel { DEBUG, INFO, WARN, ERROR };
        public enum eLogMode { DAY, HOUR};

        /// <summary>
        /// Timestamp of the last entry handled; setLogWriter compares its day text (or day and hour
        /// text) with each new entry's to decide when to open a new file.
        /// </summary>
        private DateTime LogDate = new DateTime();
        private object _synchro = new object();
        private StreamWriter LogWriter = null;
        private string _Name = string.Empty;
        private string _LogFolder = string.Empty;
        private string _LogTitle = string.Empty;
        private int _BacupDay = 30;
        private eLevel _Level = eLevel.DEBUG;
        private eLogMode _LogMode = eLogMode.DAY;
        /// <summary>
        /// Set once by Start and never reset, so the writer runs at most once per instance, even
        /// after the thread was aborted.
        /// </summary>
        private Thread WriteThreadObject = null;
        /// <summary>
        /// Shared with the abort handler so an entry already dequeued but not yet written is not
        /// lost when the thread is aborted.
        /// </summary>
        private LogEntry CurrentLog = null;
        /// <summary>
        /// Filled on caller threads by the level methods and XmlLog, emptied only by writeLogText;
        /// both sides lock on the queue object itself.
        /// </summary>
        private Queue<LogEntry> LogQuene = new Queue<LogEntry>();
        /// <summary>
        /// One queued line: Timestamp chooses the target file, and Text is the complete line,
        /// already formatted and ending in CRLF.
        /// </summary>
        private class LogEntry : IDisposable
        {
            public DateTime Timestamp;
            public string Text;
            public LogEntry()
            {
                Timestamp = DateTime.Now;
                Text = string.Empty;
            }
            public LogEntry(DateTime pLogTime, string pText)
            {
                Timestamp = DateTime.Now;
                Text = string.Empty;
                Timestamp = pLogTime;
                Text = pText; ;
            }
            ~LogEntry()
            {
                this.Dispose();
            }
            public void Dispose()
            {
                Text = null;
            }
        }

        public string Name { get { return _Name; } set { _Name = value; } }
        /// <summary>
        /// Days a log file or HOUR day folder is kept; deleteOldLog removes those dated more than
        /// this many days before the current moment.
        /// </summary>
        public int BacupDay { get { return _BacupDay; } set { _BacupDay = value; } }
        public string LogFolder { get { return _LogFolder; } set { _LogFolder = value; } }
        public string LogTitle { get { return _LogTitle; } set { _LogTitle = value; } }
        public Logger.eLevel Level { get { return _Level; } set { _Level = value; } }
        public Logger.eLogMode LogMode { get { return _LogMode; } set { _LogMode = value; } }

        public Logger()
        {
            _LogFolder = string.Empty;
            _LogTitle = string.Empty;
            _BacupDay = 30;
            // At application exit the handler aborts the writer thread, so the queued lines are
            // drained to the file before the process ends.
            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
        }

        /// <summary>
        /// Aborting raises ThreadAbortException inside writeLogText, whose handler writes the
        /// remaining entries and closes the file.
        /// </summary>
        ~Logger()
        {
            if (WriteThreadObject != null)
            {
                try { WriteThreadObject.Abort(); }
                catch (Exception) { }
            }
        }

        public void Dispose()
        {
            // Unsubscribing first keeps the exit handler from aborting the same thread again;
            // WriteThreadObject stays set, so Start cannot run the writer again.
            Application.ApplicationExit -= new EventHandler(Application_ApplicationExit);
            if (WriteThreadObject != null)
            {
                try { WriteThreadObject.Abort(); }
                catch (Exception) { }
            }
        }

        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (WriteThreadObject != null)
            {
                try { WriteThreadObject.Abort(); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// XmlLog 문자열 추가
        /// </summary>
        private void addXmlLogText(DateTime pDateTime, string pText)
        {
            lock (LogQuene)
            {
                // XML lines get only a CRLF, with no timestamp or level prefix, but their
                // timestamp still decides which file they land in.
                this.LogQuene.Enqueue(new LogEntry(pDateTime, string.Format("{0}\r\n", pText)));
            }
        }

        /// <summary>
        /// 큐에 문자열 추가
        /// </summary>
        private void addLogText(string pLogLevel, DateTime pDateTime, string pText)
        {
            lock (LogQuene)
            {
                // Layout is date, 12-hour time with the culture's AM/PM designator, the level in
                // brackets, then the text; a WARN at 14:05:09 in an English culture reads
                // "yyyy-MM-dd PM 02:05:09 [WARN] text".
                this.LogQuene.Enqueue(new LogEntry(pDateTime, string.Format("{0} [{1}] {2}\r\n", pDateTime.ToString("yyyy-MM-dd tt hh:mm:ss"), pLogLevel, pText)));
            }
        }

        /// <summary>
        /// 로그를 작업할 폴더를 설정
        /// </summary>
        private void setLogWriter(DateTime pDateTime)
        {
            // With an empty Name no file is ever opened, so LogWriter stays null, each write in
            // writeLogText fails, and its generic catch drops the entry.
            if (!_Name.Equals(""))
            {
                if (this._LogMode == eLogMode.DAY)
                {
                    // Only the formatted day is compared, so entries from the same day reuse the
                    // open file whatever their time.
                    if (this.LogDate.ToString("yyyy-MM-dd") != pDateTime.ToString("yyyy-MM-dd"))
                    {
                        if (this.LogWriter != null)
                        {
                            TextWriter.Synchronized(this.LogWriter).Close();
                            this.LogWriter = null;
                        }

                        // Cleanup is queued on the thread pool once per new day, so deleting old
                        // files does not hold up writing.
                        ThreadPool.QueueUserWorkItem(new WaitCallback(deleteOldLog), null);
                        this.LogDate = pDateTime;

                        setLogFile(pDateTime);
                    }
                }
                else
                {
                    //HOUR
                    if (this.LogDate.ToString("yyyy-MM-dd tt hh") != pDateTime.ToString("yyyy-MM-dd tt hh"))
                    {
                        // The HOUR key uses the 12-hour clock plus the AM/PM designator, so 01 AM
                        // and 01 PM still get separate files.
                        if (this.LogWriter != null)
                        {
                            TextWriter.Synchronized(this.LogWriter).Close();
                            this.LogWriter = null;
                        }

                        // Even in HOUR mode, cleanup is queued only when the day changes, not on
                        // every new hour.
                        if (this.LogDate.ToString("yyyy-MM-dd") != pDateTime.ToString("yyyy-MM-dd"))
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(deleteOldLog), null);
                        }
                        this.LogDate = pDateTime;

                        setLogFile(pDateTime);
                    }
                }
                // Recorded even when nothing rolled, so the next comparison is against the latest
                // entry's time.
                this.LogDate = pDateTime;
            }
        }

        /// <summary>
        /// 로그 파일을 설정
        /// </summary>
        private void setLogFile(DateTime pDateTime)
        {
            if (!_Name.Equals(""))
            {
                // Failures to create the folder or open the file reach the caller: in Start they
                // reach Start's caller, and in the writer loop the entry is dropped.
                try
                {
                    if (this.LogWriter != null)
                        this.LogWriter.Close();
                    this.LogWriter = null;

                    if (this._LogMode == eLogMode.DAY)
                    {
                        if (!Directory.Exists(this._LogFolder))
                            Directory.CreateDirectory(this._LogFolder);

                        // Opened in append mode with the system default encoding, so a restart
                        // within the same day continues the existing Title_yyyy-MM-dd.LOG file.
                        this.LogWriter = new StreamWriter(Path.Combine(this._LogFolder, this._LogTitle + "_" + pDateTime.ToString("yyyy-MM-dd") + ".LOG"), true, Encoding.Default);
                    }
                    else
                    {
                        if (!Directory.Exists(Path.Combine(this._LogFolder, pDateTime.ToString("yyyy-MM-dd"))))
                            Directory.CreateDirectory(Path.Combine(this._LogFolder, pDateTime.ToString("yyyy-MM-dd")));

                        // HOUR files go into a subfolder named by the day, such as
                        // LogFolder\yyyy-MM-dd\Title_yyyy-MM-dd PM 02.LOG, and deleteOldLog later
                        // removes that folder as a whole.
                        this.LogWriter = new StreamWriter(Path.Combine(this._LogFolder, pDateTime.ToString("yyyy-MM-dd"), this._LogTitle + "_" + pDateTime.ToString("yyyy-MM-dd tt hh") + ".LOG"), true, Encoding.Default);
                    }
                }
                catch (Exception err) { throw err; }
            }
        }

        /// <summary>
        /// 로그 삭제 스레드
        /// </summary>
        private void deleteOldLog(object o)
        {
            // Runs on a thread-pool thread and swallows every failure, so cleanup errors never
            // reach logging.
            if (this._LogFolder.Equals(""))
            {
                return;
            }
            try
            {

                if (this._LogMode == eLogMode.DAY)
                {
                    if (!Directory.Exists(this._LogFolder))
                    {
                        Directory.CreateDirectory(this._LogFolder);
                        return;
                    }
                    foreach (string srTemp in Directory.GetFiles(this._LogFolder))
                    {
                        FileInfo fi = new FileInfo(srTemp);


                        // The extension is matched case-insensitively, so the ".LOG" files written
                        // by setLogFile are included.
                        if (fi.Extension.ToLower() == ".log")
                        {
                            // The title prefix and extension are removed and the first ten
                            // characters are read as a date. With BacupDay 30, a file dated
                            // earlier than now minus 30 days is deleted; names that don't parse
                            // are skipped by the inner catch.
                            string DateStr = fi.Name.Replace(this._LogTitle + "_", "").Replace(fi.Extension, "");
                            if (DateStr.Length >= 10)
                            {
                                //삭제폴더의 조건에 해당하면 모두 삭제
                                try
                                {
                                    DateTime DeleteDate = DateTime.Now;

                                    if (DeleteDate.AddDays((-this._BacupDay)) > Convert.ToDateTime(DateStr.Substring(0, 10)))
                                    {
                                        File.Delete(srTemp);
                                    }

                                }
                                catch (Exception) { }
                            }
                        }
                        fi = null;
                    }


                }
                else
                {
                    // HOUR mode scans the day subfolders instead, deleting each one whose whole
                    // name parses as an old enough date, together with its hourly files; if
                    // LogFolder is missing, GetDirectories throws and the outer catch absorbs it.
                    foreach (string srTemp in Directory.GetDirectories(this._LogFolder))
                    {
                        DirectoryInfo fi = new DirectoryInfo(srTemp);
                        if (fi.Name.Length >= 10)
                        {
                            //삭제폴더의 조건에 해당하면 모두 삭제
                            try
                            {
                                DateTime DeleteDate = DateTime.Now;

                                if (DeleteDate.AddDays((-this._BacupDay)) > Convert.ToDateTime(fi.Name))
                                {
                                    Directory.Delete(srTemp, true);
                                }

                            }
                            catch (Exception) { }
                        }
                        fi = null;
                    }
                }

            }
            catch (Exception) { }

        }

        /// <summary>
        /// 로깅쓰레드
        /// </summary>
        private void writeLogText()
        {
            // This is the single consumer of the queue. Only this thread writes to LogWriter after
            // Start, which keeps lines in enqueue order. The loop polls with a 1 ms sleep whether
            // or not the queue was empty.
            while (true)
            {
                try
                {
                    // The lock covers only the dequeue, so callers can keep enqueuing while the
                    // file is being written.
                    lock (this.LogQuene)
                    {
                        if (this.LogQuene.Count > 0)
                        {
                            this.CurrentLog = this.LogQuene.Dequeue();
                        }
                    }
                    if (CurrentLog != null)
                    {
                        this.setLogWriter(CurrentLog.Timestamp);
                        TextWriter.Synchronized(this.LogWriter).Write(CurrentLog.Text);
                        // Cleared once written, so the drain below knows whether it still has to
                        // write it.
                        CurrentLog = null;
                        TextWriter.Synchronized(this.LogWriter).Flush();
                    }
                    // The sleep is inside the try, so an abort between passes also drains the
                    // queue below.
                    Thread.Sleep(1);
                }
                catch (ThreadAbortException)
                {
                    try
                    {
                        // An entry taken but not yet written goes first.
                        if (CurrentLog != null)
                        {
                            this.setLogWriter(CurrentLog.Timestamp);
                            TextWriter.Synchronized(this.LogWriter).Write(CurrentLog.Text);
                        }
                        // Everything still queued is written in order before the final flush and
                        // close; any failure here simply ends the drain.
                        while (this.LogQuene.Count > 0)
                        {
                            this.CurrentLog = this.LogQuene.Dequeue();
                            this.setLogWriter(CurrentLog.Timestamp);
                            TextWriter.Synchronized(this.LogWriter).Write(CurrentLog.Text);
                        }
                        TextWriter.Synchronized(this.LogWriter).Flush();
                        TextWriter.Synchronized(this.LogWriter).Close();
                    }
                    catch
                    {
                    }
                    break;
                }
                catch (Exception) { }
                // After a failure other than an abort, the entry that was taken is discarded here
                // instead of being retried on the next pass.
                CurrentLog = null;
            }
        }

        /// <summary>
        /// 쓰레드 시작 
        /// </summary>
        public void Start()
        {
            // A repeated call returns at once, so only one writer thread ever exists per logger.
            if (this.WriteThreadObject != null)
                return;
            // Setting LogDate to the previous day makes setLogWriter see a change, so it queues a
            // cleanup pass and opens the file now on the caller's thread, where folder or file
            // errors reach the caller.
            this.LogDate = DateTime.Now.AddDays(-1);

            setLogWriter(DateTime.Now);

            WriteThreadObject = new Thread(new ThreadStart(writeLogText));
            WriteThreadObject.Start();
        }

        /// <summary>
        /// 디버그용 로그문자열()
        /// </summary>
        public void DEBUG(string pLog)
        {
            // With Level WARN (2), DEBUG (0) and INFO (1) return here while WARN and ERROR are
            // queued; the timestamp is taken at the call, on the caller's thread.
            if (_Level > eLevel.DEBUG)
                return;
            addLogText("DEBUG", DateTime.Now, pLog);
        }

        /// <summary>
        /// 정보용 로그문자열()
        /// </summary>
        public void INFO(string pLog)
        {
            if (_Level > eLevel.INFO)
                return;
            addLogText("INFO", DateTime.Now, pLog);
        }

        /// <summary>
        /// 경고용 로그문자열()
        /// </summary>
        public void WARN(string pLog)
        {
            if (_Level > eLevel.WARN)
                return;
            addLogText("WARN", DateTime.Now, pLog);
        }

        /// <summary>
        /// 에러용 로그문자열()
        /// </summary>
        public void ERROR(string pLog)
        {
            // No defined level is above ERROR, so error lines pass every defined Level setting.
            if (_Level > eLevel.ERROR)
                return;
            addLogText("ERROR", DateTime.Now, pLog);
        }

        /// <summary>
        /// XML로그 문자열
        /// </summary>
        public void XmlLog(string pLog)
        {
            // XML lines skip the Level filter entirely.
            addXmlLogText(DateTime.Now, pLog);
        }
    }
}
