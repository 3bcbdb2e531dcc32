/*
 * Keeps Logger settings in a table keyed by Name, filled by AddLogger or by reading an XML file
 * with XmlSerializer, and written back by Save. The serializer reads and writes the factory
 * through its Loggers array property. GetLoggor hands out the stored instances, and the factory
 * never calls Start on them, so their entries are only queued until the owner starts each one.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.IO;

namespace WELVOBEX.Framework
{
    /// <summary>
    /// 로거객체를 생성하여 관리하는 팩토리 클래스
    /// </summary>
    public class LoggerFactory : IDisposable
    {
        /// <summary>
        /// 로거객체 저장 해시테이블
        /// </summary>
        private Hashtable _Loggers = new Hashtable();

        /// <summary>
        /// 생성자
        /// </summary>
        public LoggerFactory()
        {
            _Loggers = new Hashtable();
        }

        public void Dispose()
        {
            // Disposing each logger aborts any running writer thread, which then drains its queue;
            // afterwards the table is null, so Loggers and GetLoggor both return null.
            foreach (DictionaryEntry de in this._Loggers)
            {
                ((Logger)this._Loggers[de.Key]).Dispose();
            }
            _Loggers.Clear();
            _Loggers = null;
        }

        /// <summary>
        /// XML파일을 참조해서 구조체를 생성
        /// </summary>
        public LoggerFactory(string pFileName)
        {
            _Loggers = new Hashtable();
            try
            {
                XmlSerializer xmlProvider = new XmlSerializer(typeof(LoggerFactory));
                using (StreamReader sr = new StreamReader(pFileName))
                {
                    LoggerFactory tempStru;
                    // A file that does not match the schema is reported to the caller, as a missing
                    // file is, rather than leaving the factory empty.
                    try
                    {
                        tempStru = (LoggerFactory)xmlProvider.Deserialize(sr);
                    }
                    catch (Exception) { throw; }

                    // The deserialized factory's getter returns fresh copies holding only the six
                    // settings, and the setter stores them by name; two entries that share a name
                    // make this throw out of the constructor.
                    this.Loggers = tempStru.Loggers;

                    sr.Close();
                    tempStru = null;
                }
                xmlProvider = null;
            }
            catch (Exception err) { throw err; }
        }

        /// <summary>
        /// 로거객체 생성
        /// </summary>
        public bool AddLogger(string pName, short pBacupDay, Logger.eLevel pLevel, String pLogFolder, Logger.eLogMode pLogMode, String pLogTitle)
        {
            try
            {
                Logger NewLogger = new Logger();
                NewLogger.Name = pName;
                NewLogger.BacupDay = pBacupDay;
                NewLogger.Level = pLevel;
                NewLogger.LogFolder = pLogFolder;
                NewLogger.LogMode = pLogMode;
                NewLogger.LogTitle = pLogTitle;

                // A duplicate or null name makes Add throw, which becomes a false result with
                // nothing stored.
                this._Loggers.Add(pName, NewLogger);
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// 이름에 따른 로거객체 호출
        /// </summary>
        public Logger GetLoggor(string loggerName)
        {
            try
            {
                // A missing name gives null from the indexer; a null name or a disposed factory
                // throws, and the catch also returns null.
                return (Logger)this._Loggers[loggerName];
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// The getter returns new, unstarted copies rather than the stored loggers, so editing them
        /// leaves the factory unchanged; Save writes this array and the XML constructor reads it
        /// back.
        /// </summary>
        public Logger[] Loggers
        {
            get
            {
                if (this._Loggers == null)
                    return null;
                Logger[] s = new Logger[_Loggers.Count];
                IDictionaryEnumerator et = this._Loggers.GetEnumerator();
                int i = 0;
                foreach (DictionaryEntry de in this._Loggers)
                {
                    s[i] = new Logger();
                    s[i].Name = ((Logger)de.Value).Name;
                    s[i].BacupDay = ((Logger)de.Value).BacupDay;
                    s[i].Level = ((Logger)de.Value).Level;
                    s[i].LogFolder = ((Logger)de.Value).LogFolder;
                    s[i].LogMode = ((Logger)de.Value).LogMode;
                    s[i].LogTitle = ((Logger)de.Value).LogTitle;
                    i++;
                }
                return s;
            }
            set
            {
                if (this._Loggers == null)
                    this._Loggers = new Hashtable();
                _Loggers.Clear();
                // The table is emptied first, so assigning null leaves the factory with no
                // loggers.
                if (value == null)
                    return;
                foreach (Logger NewLogger in value)
                {
                    this._Loggers.Add(NewLogger.Name, NewLogger);
                }
            }
        }

        /// <summary>
        /// XML 파일로 저장
        /// </summary>
        public void Save(string pFileName)
        {
            // The file is replaced, not merged; the output lists each logger's six public settings
            // under the Loggers element.
            if (File.Exists(pFileName))
            {
                File.Delete(pFileName);
            }
            XmlSerializer xmlProvider = new XmlSerializer(typeof(LoggerFactory));
            using (StreamWriter sw = new StreamWriter(pFileName))
            {
                xmlProvider.Serialize(sw, this);
                sw.Close();
            }
            xmlProvider = null;
        }
    }
}
