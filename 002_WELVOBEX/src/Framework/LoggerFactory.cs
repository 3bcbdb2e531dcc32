/*
 * Keeps named Logger instances in a hashtable keyed by name, filled either by AddLogger or by
 * reading an XML file, and written back to XML by Save. The Loggers property carries the data both
 * ways: XmlSerializer reads it to build the file and sets it when loading. Its getter returns
 * fresh Logger copies holding only the six settings, and its setter rebuilds the table from an
 * array. Dispose disposes each stored logger and then drops the table. No method here calls Start
 * on a logger.
 */
namespace WELVOBEX.Framework
{
	using System;
	using System.Collections;
	using System.Xml.Serialization;
	using System.IO;

	/// <summary>
	/// Logger Factory
	/// </summary>
	public class LoggerFactory 
		: IDisposable
	{
		#region #.Member

		/// <summary>
		/// Factory storage	
		/// </summary>
		Hashtable mLoggers;
		#endregion
		
		#region Initialize	

		/// <summary>
		/// Initialize in Memory
		/// </summary>
		public LoggerFactory()
		{
			mLoggers = new Hashtable();
			
		    mLoggers = new Hashtable();
		}
		
		public void Dispose()
		{
			foreach( DictionaryEntry pEntry in mLoggers )
			{
				((Logger)mLoggers[pEntry.Key]).Dispose();
			}		
			
			mLoggers.Clear();
			mLoggers = null;
		}

		/// <summary>
		/// Load Factory Setting File of pFileName path
		/// </summary>
		/// <param name="pFileName">Load File Path</param>
		public LoggerFactory( string pFileName )
		{
			#region #.Loading a Files
			mLoggers = new Hashtable();
			
			try
			{
				XmlSerializer xmlObj = new XmlSerializer(typeof(LoggerFactory) );
				using( StreamReader reader = new StreamReader( pFileName ) )
				{
					LoggerFactory oFactory;
					try
					{
						// A file that cannot be parsed returns here, so the factory keeps an empty
						// table rather than throwing.
						oFactory = (LoggerFactory)xmlObj.Deserialize(reader);
					}
					catch(Exception)
					{
						// File Damaged
						return;
					}
					
					// The setter clears this table and adds each loaded logger under its Name.
					this.Loggers = oFactory.Loggers;

					reader.Close();
					oFactory = null;
				}
				xmlObj = null;
			}
			catch(Exception e)
			{
				throw e;
			}
			#endregion
		}

		#endregion
		
		#region #.Member Method

		/// <summary>
		/// Add Logger
		/// </summary>
		/// <param name="pName">Logger Name</param>
		/// <param name="pLogFolder">Folder Path to where the file will be saved</param>
		/// <param name="pBacupDay">Backup span in days</param>
		/// <param name="pLevel">What Log Level</param>
		/// <param name="pLogMode">Save Mode</param>		
		/// <param name="pLogTitle">Log Title</param>
		public bool AddLogger(string pName, Int16 pBacupDay, Logger.eLevel pLevel, string pLogFolder, Logger.eLogMode pLogMode, string pLogTitle )
		{
			try
			{
				Logger pLoggor = new Logger();
				pLoggor.Name = pName;
				pLoggor.BacupDay = pBacupDay;
				pLoggor.Level = pLevel;
				pLoggor.LogFolder = pLogFolder;
				pLoggor.LogMode = pLogMode;
				pLoggor.LogTitle = pLogTitle;
				
				// Hashtable.Add throws on a null or duplicate name, which is caught and reported
				// as false, so an existing logger is never replaced.
				mLoggers.Add(pName, pLoggor);
			}
			catch( Exception )
			{
				return false;
			}
			return true;
		}

		public Logger GetLoggor(string loggerName)
		{
			try
			{
				// The Hashtable indexer gives null for an unknown name, so null means either no
				// such logger or a disposed factory.
				return (Logger)mLoggers[loggerName];
			}
			catch( Exception )
			{
				return null;
			}
		}

		#endregion
		
		#region #.Proerty

		public Logger[] Loggers
		{
			set
			{
				if( mLoggers == null )
				{
					mLoggers = new Hashtable();
				}
				mLoggers.Clear();
				
				if( value == null )
				{
					return;
				}
				
				// A repeated name makes Add throw partway, leaving only the loggers added before
				// it.
				foreach( Logger oLogger in value )
				{
					mLoggers.Add( oLogger.Name, oLogger );
				}
			}
			get
			{
				if( mLoggers == null )
				{
					return null;
				}

				Logger[] pLogger = new Logger[mLoggers.Count];
				IEnumerator enumerator = mLoggers.GetEnumerator();
				
				int pIdx = 0;
				foreach( DictionaryEntry pEntry in mLoggers )
				{
					// Each copy is a new Logger, and its constructor subscribes it to
					// ApplicationExit.
					pLogger[pIdx] = new Logger();
					pLogger[pIdx].Name = ((Logger)pEntry.Value).Name;
					pLogger[pIdx].BacupDay = ((Logger)pEntry.Value).BacupDay;
					pLogger[pIdx].Level = ((Logger)pEntry.Value).Level;
					pLogger[pIdx].LogFolder = ((Logger)pEntry.Value).LogFolder;
					pLogger[pIdx].LogMode = ((Logger)pEntry.Value).LogMode;
					pLogger[pIdx].LogTitle = ((Logger)pEntry.Value).LogTitle;
					
					pIdx++;
				}
				return pLogger;
			}
		}

		#endregion

		#region #.Save
		public void Save( string pFileName )
		{
			// Remove the existing file
			if( File.Exists(pFileName) )
			{
				File.Delete( pFileName );
			}

			XmlSerializer xmlObj = new XmlSerializer(typeof(LoggerFactory) );
			using( StreamWriter writer = new StreamWriter(pFileName))
			{
				// The serializer reads this factory's state through the Loggers getter.
				xmlObj.Serialize(writer, this );
				writer.Close();
			}
			xmlObj = null;
		}
		#endregion
	}
}
