/*
 * Wraps an inner Logger and passes each setting on to it as soon as the property is set, whether
 * by code or by XmlSerializer. The constructor creates the Logger before it sets the title, folder
 * and mode, so those setters already pass their default values on. Start then names and starts the
 * Logger, and INFO passes lines through to it.
 */
using System;

namespace WELVOBEX.Framework.BasisSECSDriver
{
    public class SECSLogger
    {
        public SECSLogger()
        {
            Logger = new Logger();
            LogTitle = string.Empty;
            LogFolder = string.Empty;
            LogMode = "DAILY";
        }
        #region [Type]

        /// <summary>
        /// SECS Log 모드
        /// </summary>
        public enum eLogApplyMode
        {
            None,
            Create,
            CreateAndWrite
        }


        #endregion

        #region [Field]

        /// <summary>
        /// This value is only stored; nothing in this class reads it or passes it to the Logger.
        /// </summary>
        private eLogApplyMode _LogApplyMode;
        private string _LogTitle;
        private string _LogFolder;
        private string _LogMode;
        private int _BackupDays;
        /// <summary>
        /// The field is private, so XmlSerializer does not write it. A deserialized SECSLogger gets
        /// a new Logger from its constructor, and the loaded values reach it through the setters.
        /// </summary>
        private Logger Logger;
        #endregion

        #region [Property]

        /// <summary>
        /// Log 모드
        /// </summary>
        public eLogApplyMode LogApplyMode
        {
            get { return _LogApplyMode; }
            set { _LogApplyMode = value; }
        }

        /// <summary>
        /// Log Title
        /// </summary>
        public string LogTitle
        {
            get { return _LogTitle; }
            set
            {
                _LogTitle = value;
                if (Logger != null)
                    Logger.LogTitle = value;
            }
        }

        /// <summary>
        /// Log 폴더
        /// </summary>
        public string LogFolder
        {
            get { return _LogFolder; }
            set
            {
                _LogFolder = value;
                if (Logger != null)
                    Logger.LogFolder = value;
            }
        }

        /// <summary>
        /// Log 모드
        /// </summary>
        public string LogMode
        {
            get
            {
                return _LogMode;
            }
            set
            {
                _LogMode = value;
                if (Logger != null)
                {
                    // The comparison ignores case, so "daily" and "Daily" both select DAY, and any
                    // other text selects HOUR. A null value throws here, because the Logger is
                    // created in the constructor and the check above therefore passes.
                    if (_LogMode.ToUpper() == "DAILY")
                        Logger.LogMode = Logger.eLogMode.DAY;
                    else
                        Logger.LogMode = Logger.eLogMode.HOUR;
                }
            }
        }
        /// <summary>
        /// 로그 백업 일 수
        /// </summary>
        public int BackupDays
        {
            get { return _BackupDays; }
            set
            {
                // The constructor does not set BackupDays, so the inner logger gets no backup
                // value from this class until this setter runs.
                _BackupDays = value;
                if (Logger != null)
                    Logger.BacupDay = value;
            }
        }
        #endregion

        #region [Public Method]
        public void Start()
        {
            // No null check here, unlike INFO; call Start before logging. The inner logger opens
            // no file without a name, so it is named after its title.
            Logger.Name = _LogTitle;
            Logger.Start();
        }
        public void INFO(string pLog)
        {
            if (Logger != null)
                Logger.INFO(pLog);
        }
        #endregion

    }
}
