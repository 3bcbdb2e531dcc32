/*
 * Holds the connection, timer and logging settings of a SECS driver and saves and loads them as
 * XML with XmlSerializer. The parameterless constructor fills in defaults. The XmlNode and file
 * constructors first run it, then deserialize a second Config and copy every public property onto
 * this one through CopyFrom, so any element missing from the XML keeps its default. Save writes
 * the same XML shape that both loading constructors read, including the two nested SECSLogger
 * objects when they are set.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Reflection;
using System.Xml;

namespace WELVOBEX.Framework.BasisSECSDriver
{
    /// <summary>
    /// 설정 클래스
    /// </summary>
    [Serializable()]
    public class Config
    {
        /// <summary>
        /// 설정 클래스 생성자
        /// </summary>
        public Config()
        {
            // Position, ConnectionType and DeviceID are not assigned here, so they stay at their
            // zero values: HOST, Active and 0. Both logger properties start as null.
            LibraryPath = string.Empty;
            LocalIP = string.Empty;
            RemoteIP = IPAddress.Loopback.ToString();
            Port = 7000;
            // The timer settings are bytes, so a value read from XML must fit in 0 to 255 or
            // deserialization throws.
            T3Timeout = 45;
            T5Timeout = 10;
            T6Timeout = 5;
            T7Timeout = 10;
            T8Timeout = 5;
            LinkTestInterval = 120;
            AutoSendS9Fx = true;
            RecvBufferSize = 1024;
        }

        /// <summary>
        /// 설정 XML Node로부터 생성 (Save가 쓰는 형식)
        /// </summary>
        /// <param name="pNode">Config XML Node</param>
        public Config(XmlNode pNode) : this()
        {
            // The node must be a Config element in the shape Save writes; XmlSerializer throws
            // InvalidOperationException when the root element does not match. XmlSerializer builds
            // the temporary object with this class's parameterless constructor, so elements absent
            // from the node keep their defaults before CopyFrom copies them here.
            CopyFrom((Config)new XmlSerializer(typeof(Config)).Deserialize(new XmlNodeReader(pNode)));
        }

        /// <summary>
        /// 설정 파일로부터 생성 (Save가 쓰는 형식)
        /// </summary>
        /// <param name="pFileName">파일 경로</param>
        public Config(string pFileName) : this()
        {
            // The file must exist and be readable. The reader is closed even when deserialization
            // throws, and the exception still reaches the caller.
            using (StreamReader reader = new StreamReader(pFileName))
            {
                CopyFrom((Config)new XmlSerializer(typeof(Config)).Deserialize(reader));
            }
        }

        /// <summary>
        /// Copies by reflection, so a new public property is picked up without changing this
        /// method, but each public property needs a setter or SetValue throws. Reference values
        /// such as the two SECSLogger objects are shared with the discarded source rather than
        /// cloned.
        /// </summary>
        private void CopyFrom(Config pSource)
        {
            foreach (PropertyInfo property in typeof(Config).GetProperties())
            {
                property.SetValue(this, property.GetValue(pSource, null), null);
            }
        }

        #region [Type]

            /// <summary>
            /// 연결 체계
            /// </summary>
            public enum ePosition
            { 
                HOST = 0, 
                EQP = 1 
            }

            /// <summary>
            /// 연결 타입
            /// </summary>
            public enum eConnectionType
            { 
                Active = 0, 
                Passive = 1 
            }

        #endregion

        #region [Field]

            private ePosition _Position;
            private string _LibraryPath;
            private eConnectionType _ConnectionType;
            private string _LocalIP;
            private string _RemoteIP;
            private int _Port;
            private ushort _DeviceID;
            private byte _T3Timeout;
            private byte _T5Timeout;
            private byte _T6Timeout;
            private byte _T7Timeout;
            private byte _T8Timeout;
            /// <summary>
            /// Stored as a byte, so the keep-alive interval can be at most 255 seconds; the
            /// constructor sets it to 120.
            /// </summary>
            private byte _LinkTestInterval;
            private bool _AutoSendS9Fx;
            private int _RecvBufferSize;
            private bool _CreateXmlMessage = false;
            private SECSLogger _SECS1Logger;
            private SECSLogger _SECS2Logger;

        #endregion

        #region [Properties]

            /// <summary>
            /// SECS 라이브러리 경로
            /// </summary>
            public string LibraryPath
            {
                get { return _LibraryPath; }
                set { _LibraryPath = value; }
            }

            /// <summary>
            /// 연결 체계
            /// </summary>
            public ePosition Position
            {
                get { return _Position; }
                set { _Position = value; }
            }

            /// <summary>
            /// 연결 타입
            /// </summary>
            public eConnectionType ConnectionType
            {
                get { return _ConnectionType; }
                set { _ConnectionType = value; }
            }

            /// <summary>
            /// Local IP
            /// </summary>
            public string LocalIP
            {
                get { return _LocalIP; }
                set { _LocalIP = value; }
            }

            /// <summary>
            /// Remote IP
            /// </summary>
            public string RemoteIP
            {
                get { return _RemoteIP; }
                set { _RemoteIP = value; }
            }

            /// <summary>
            /// 포트
            /// </summary>
            public int Port
            {
                get { return _Port; }
                set { _Port = value; }
            }

            /// <summary>
            /// Device ID
            /// </summary>
            public ushort DeviceID
            {
                get { return _DeviceID; }
                set { _DeviceID = value; }
            }

            /// <summary>
            /// T3 타임아웃
            /// </summary>
            public byte T3Timeout
            {
                get { return _T3Timeout; }
                set { _T3Timeout = value; }
            }

            /// <summary>
            /// T5 타임아웃
            /// </summary>
            public byte T5Timeout
            {
                get { return _T5Timeout; }
                set { _T5Timeout = value; }
            }

            /// <summary>
            /// T6 타임아웃
            /// </summary>
            public byte T6Timeout
            {
                get { return _T6Timeout; }
                set { _T6Timeout = value; }
            }

            /// <summary>
            /// T7 타임아웃
            /// </summary>
            public byte T7Timeout
            {
                get { return _T7Timeout; }
                set { _T7Timeout = value; }
            }

            /// <summary>
            /// T8 타임아웃
            /// </summary>
            public byte T8Timeout
            {
                get { return _T8Timeout; }
                set { _T8Timeout = value; }
            }

            /// <summary>
            /// 연결된 경우 Keep Alive 송신 간격 (초)
            /// </summary>
            public byte LinkTestInterval
            {
                get { return _LinkTestInterval; }
                set { _LinkTestInterval = value; }
            }

            /// <summary>
            /// Error S9Fx 발생 시 자동 송신 여부
            /// </summary>
            public bool AutoSendS9Fx
            {
                get { return _AutoSendS9Fx; }
                set { _AutoSendS9Fx = value; }
            }

            /// <summary>
            /// 수신 버퍼 크기
            /// </summary>
            public int RecvBufferSize
            {
                get { return _RecvBufferSize; }
                set { _RecvBufferSize = value; }
            }

            /// <summary>
            /// It is public and read-write like the other settings, so XmlSerializer writes and
            /// reads it and CopyFrom carries it over. It defaults to false.
            /// </summary>
            public bool CreateXmlMessage
            {
                get { return _CreateXmlMessage; }
                set { _CreateXmlMessage = value; }
            }

            /// <summary>
            /// When set, this is written as a nested element holding the SECSLogger's public
            /// settings. When null, it is left out of the file and is still null after loading.
            /// </summary>
            public SECSLogger SECS1Logger
            {
                get { return _SECS1Logger; }
                set { _SECS1Logger = value; }
            }

            public SECSLogger SECS2Logger
            {
                get { return _SECS2Logger; }
                set { _SECS2Logger = value; }
            }
        #endregion
        #region [Public Method]
        /// <summary>
            /// 설정 파일에 저장
            /// </summary>
            /// <param name="pFileName">파일 경로</param>
            public void Save(string pFileName)
            {
                // 이미 존재한다면 삭제
                if (File.Exists(pFileName))
                {
                    // The old file is removed before the new one is written, so if serialization
                    // then throws, the previous settings are gone and a partly written file may
                    // remain.
                    File.Delete(pFileName);
                }
                // XmlSerializer 생성
                XmlSerializer xml = new XmlSerializer(typeof(Config));
                // 파일 스트림 열기
                using (StreamWriter writer = new StreamWriter(pFileName))
                {
                    // 직렬화
                    xml.Serialize(writer, this);
                    writer.Close();
                }

                // 자원 해제
                xml = null;
            }

        #endregion
    }

}
