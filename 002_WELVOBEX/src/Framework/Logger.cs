namespace WELVOBEX.Framework
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;
	
	/// <summary>
	/// A logger to manage writing data a file or queue
	/// </summary>
	public class Logger 
		: IDisposable
	{		
		/// <summary>
		/// Values rise with severity and the level methods compare them as numbers. With Level set
		/// to WARN, only WARN and ERROR entries are queued.
		/// </summary>
		public enum eLevel
		{
			DEBUG = 0, 
			INFO = 1, 
			WARN = 2, 
			ERROR = 3
		}
		
		public enum eLogMode
		{
			/// <summary>
			/// Day Mode 
			/// </summary>
			DAY = 0,
			/// <summary>
			/// Hour Mode
			/// </summary>
			HOUR = 1
		}
		
		#region #. Member
		
		/// <summary>
		/// manages thread safe
		/// </summary>
		private object	thisLock = new object();
		
		/// <summary>
		/// Current Date
		/// </summary>
		private DateTime	mCheckedDate;		
		/// <summary>
		/// Storage for Writer
		/// </summary>
		private StreamWriter	mStream;
		
		/// <summary>
		/// Logger Name
		/// </summary>
		private string			mName = string.Empty;		
		/// <summary>
		/// Specifies a base directory
		/// </summary>
		private string			mLogFolder = string.Empty;		
		/// <summary>
		/// Specifies what follows after the date
		/// </summary>
		private string			mLogTitle = string.Empty;
		/// <summary>
		/// Backup span of Log
		/// </summary>
		private int 			mBacupDay = 30;		
		private eLevel			mLevel;
		private eLogMode		mLogMode;
		
		/// <summary>
		/// Log file Writer Thread
		/// </summary>
		private Thread			mThdFileWriter;		
		private LogData			mLogData;		
		/// <summary>
		/// Write Queue
		/// </summary>
		private Queue<LogData>	mWaitingLog = new Queue<LogData>();
		
		#endregion
		
		public string Name 
		{
			get{ return mName; }
			set{ mName = value; }
		}
		
		public int BacupDay 
		{
			get{ return mBacupDay; }
			set{ mBacupDay = value; }
		}
		
		public string LogFolder 
		{
			get{ return mLogFolder; }
			set{ mLogFolder = value; }
		}
		
		public string LogTitle 
		{
			get{ return mLogTitle; }
			set{ mLogTitle = value; }
		}
		
		public eLevel Level 
		{
			get{ return mLevel; }
			set{ mLevel = value; }
		}
		
		public eLogMode LogMode
		{
			get{ return mLogMode; }
			set{ mLogMode = value; }
		}

		#region Initialize
		/// <summary>
		/// Subscribes to ApplicationExit so the writer thread is stopped when the WinForms
		/// application exits. Entries logged before Start stay in the queue until the writer thread
		/// runs.
		/// </summary>
		public Logger()
		{
			// Listen Application Exit
			Application.ApplicationExit += new EventHandler( this.Application_ApplicationExit );
		}
		
		~Logger()
		{
			try
			{
				mThdFileWriter.Abort();
			}
			catch(Exception)
			{ }
		}
		
		/// <summary>
		/// Stops the writer thread
		/// </summary>
		public void Dispose()
		{
			Application.ApplicationExit -= new EventHandler( this.Application_ApplicationExit );
			try
			{
				mThdFileWriter.Abort();
			}
			catch(Exception)
			{ }

		}
		
		// When the Application has exited
		private void Application_ApplicationExit( object Sender, EventArgs E ) 
		{
			try
			{
				mThdFileWriter.Abort();
			}
			catch(Exception)
			{ }
		}
		#endregion
		
		#region Methods
			
		/// <summary>
		/// Add Queue
		/// </summary>
		/// <param name="pDate">Current Time</param>
		/// <param name="pLog">Log Message</param>
		private void AddLog( DateTime pDate, string pLog )
		{
			// The queue is shared with the writer thread, so every access locks on the queue
			// itself.
			lock( mWaitingLog )
			{
				// XmlLog entries skip the level filter and the timestamp prefix. The text is
				// written as given, plus a newline.
				mWaitingLog.Enqueue( new LogData( pDate, string.Format("{0}\n", pLog) ) ); 
			}
		}
		
		/// <summary>
		/// Add Queue
		/// </summary>
		/// <param name="pType">Log Type(DEBUG,INFO,WARN,ERROR)</param>
		/// <param name="pDate">Current Time</param>
		/// <param name="pLog">Log Message</param>
		private void AddLog( string pType, DateTime pDate, string pLog )
		{
			lock( mWaitingLog )
			{
				// Produces a line such as "[yyyy-MM-dd HH:mm:ss][WARN] : text" followed by a
				// newline. The time is taken when the entry is queued, not when it is written.
				mWaitingLog.Enqueue( new LogData(pDate
				                                 , string.Format("[{0}][{1}] : {2}\n"
				                                                 , pDate.ToString("yyyy-MM-dd HH:mm:ss")
				                                                 , pType
				                                                 , pLog)) ); 
			}
		}
		
		/// <summary>
		/// A check process for a day's a change
		/// </summary>
		/// <param name="pDate">Current Time</param>
		private void CheckDate( DateTime pDate )
		{
			if( mLogMode == eLogMode.DAY )
			{
				// Comparing formatted dates ignores the time of day. The first entry on a new date
				// closes the current file, queues old-file cleanup on the thread pool, and opens
				// the file for the new date.
				if( mCheckedDate.ToString("yyyy-MM-dd") != pDate.ToString("yyyy-MM-dd") )
				{
					// Flush Data 
					if( mStream != null )
					{
						TextWriter.Synchronized( mStream ).Close();
						mStream = null;
					}
					// Backup
					ThreadPool.QueueUserWorkItem( new WaitCallback(this.DeleteOldLogFile), null );				

					// Make New Writer. The date is recorded only once the file is open, so a
					// failed open is tried again with the next entry.
					CreateStream(pDate);
					mCheckedDate = pDate;
				}
			}
			else
			{
				
				if( mCheckedDate.ToString("yyyy-MM-dd-HH") != pDate.ToString("yyyy-MM-dd-HH") )
				{
					// Flush Data 
					if( mStream != null )
					{
						TextWriter.Synchronized( mStream ).Close();
						mStream = null;
					}
					// Hourly files are grouped in one folder per date. Cleanup deletes whole
					// folders, so it runs only when the date changes, not every hour.
					if( mCheckedDate.ToString("yyyy-MM-dd") != pDate.ToString("yyyy-MM-dd") )
					{
						// Backup
						ThreadPool.QueueUserWorkItem( new WaitCallback(this.DeleteOldLogFile), null );
					}	

					// Make New Writer
					CreateStream(pDate);
					mCheckedDate = pDate;
				}
				
			}
			
			// Always records the latest entry time, so the next comparison is made against it.
			mCheckedDate = pDate;
		}
		
		/// <summary>
		/// Create to stream of Desired Files
		/// </summary>
		/// <param name="pDate">Current Time</param>
		private void CreateStream( DateTime pDate )
		{
			try
			{	
				if( mStream != null )
				{
					mStream.Close();
				}
				mStream = null;
				
				
				if( mLogMode == eLogMode.DAY )
				{
					// Empty Folder Make
					if( System.IO.Directory.Exists(mLogFolder) == false )
					{
						System.IO.Directory.CreateDirectory( mLogFolder );
					}
					
					// Path is Folder\Title_yyyy-MM-dd.txt. Append mode lets a restart on the same
					// day continue the same file.
					mStream = new StreamWriter( mLogFolder + @"\"
				                                + mLogTitle + "_"
				                                + pDate.ToString("yyyy-MM-dd") 
				                                + ".txt", true, System.Text.Encoding.Default );				
					
				}
				else
				{
					// Empty Folder Make
					if( System.IO.Directory.Exists(mLogFolder +@"\"+ pDate.ToString("yyyy-MM-dd")) == false )
					{
						System.IO.Directory.CreateDirectory(mLogFolder +@"\"+ pDate.ToString("yyyy-MM-dd"));
					}
					
					// Path is Folder\yyyy-MM-dd\Title_yyyy-MM-dd-HH.txt.
					mStream = new StreamWriter( mLogFolder +@"\"
				                                + pDate.ToString("yyyy-MM-dd") +@"\"
				                                + mLogTitle + "_"
				                                + pDate.ToString("yyyy-MM-dd-HH") 
				                                + ".txt", true, System.Text.Encoding.Default );				
				}
			}
			catch( Exception e )
			{
				throw e;
			}
		}

		/// <summary>
		/// Delete expired log files
		/// </summary>
		/// <param name="param">Param</param>
		private void DeleteOldLogFile( object param )
		{
			try
			{
				if( mLogMode == eLogMode.DAY )
				{
					if(System.IO.Directory.Exists(mLogFolder)==false)
					{
						System.IO.Directory.CreateDirectory(mLogFolder);
						return;
					}

					System.IO.FileInfo oInfo;
					foreach(string file in System.IO.Directory.GetFiles(mLogFolder))
					{					
						oInfo = new System.IO.FileInfo(file);

						if( oInfo.Extension.ToLower()==".txt" )
						{
							// Strips the title prefix and extension, then reads the first 10
							// characters as a date. Names that do not parse are skipped by the
							// inner catch.
							string FileDate = oInfo.Name.Replace(mLogTitle+"_","").Replace(oInfo.Extension,"");
							if(FileDate.Length>=10)
							{
								try
								{
									// The cutoff keeps the current time of day. With 30 days, a
									// file dated exactly 30 days back (midnight) is already older
									// than the cutoff and is deleted.
									if( DateTime.Now.AddDays(-mBacupDay) > Convert.ToDateTime(FileDate.Substring(0,10)) )
									{
										System.IO.File.Delete(file);
									}
								}
								catch(Exception){}
							}
						}
						oInfo = null;
					}
				}
				else
				{
					// Deletes whole per-date folders, including every hourly file inside, once the
					// folder name parses to a date past the cutoff.
					foreach(string dir in System.IO.Directory.GetDirectories(mLogFolder))
					{					
						System.IO.DirectoryInfo oDirInfo = new System.IO.DirectoryInfo(dir);

						if(oDirInfo.Name.Length>=10)
						{
							try
							{
								if( DateTime.Now.AddDays(-mBacupDay) > Convert.ToDateTime(oDirInfo.Name) )
								{
									System.IO.Directory.Delete(dir, true);
								}
							}
							catch(Exception){}
						}			
						oDirInfo = null;
					}
				}
				
			}
			catch(Exception){}
		}

		/// <summary>
		/// The Log Write at Specific File
		/// </summary>
		private void WriteLog()
		{
			// Takes at most one entry per pass, with a 1 ms sleep between passes.
			while( true )
			{
				try
				{
					lock( mWaitingLog )
					{	
						if( mWaitingLog.Count > 0 )
						{
							mLogData = mWaitingLog.Dequeue();
						}
					}

					if( mLogData != null )
					{
						// Uses the entry's own time, so each entry goes to the file for when it
						// was logged, even if it is written later.
						CheckDate(mLogData.Date);
					    
						TextWriter.Synchronized( mStream ).Write( mLogData.Log );
						// Cleared once written, so the drain below knows whether it still has to
						// write it.
						mLogData = null;
						TextWriter.Synchronized( mStream ).Flush();
					}
					// The sleep is inside the try, so an abort between passes also drains the
					// queue below.
					System.Threading.Thread.Sleep(1);
				}
				catch(ThreadAbortException)
				{
					try
					{
						// On abort from Dispose, the finalizer or application exit, drains the
						// rest of the queue and closes the file before the loop ends. An entry
						// taken but not yet written goes first.
						if( mLogData != null )
						{
							CheckDate(mLogData.Date);
							TextWriter.Synchronized( mStream ).Write( mLogData.Log );
						}
						while(mWaitingLog.Count>0 )
						{
							mLogData = mWaitingLog.Dequeue();
							CheckDate(mLogData.Date);
							TextWriter.Synchronized( mStream ).Write( mLogData.Log );							
						}
						
						TextWriter.Synchronized( mStream ).Flush();
						TextWriter.Synchronized( mStream ).Close();
					}
					catch
					{
					}
					break;
				}
			    catch(Exception){}
				
				// Cleared so an entry is not written again on a pass that finds the queue empty.
				mLogData = null;
			}
		}

		#endregion

		#region Log Package
		
		public void Start()
		{
			// The writer thread is created only once per logger.
			if(mThdFileWriter!=null)
			{
				return;
			}
			
			// Setting the checked date a day back forces the first CheckDate to see a date change.
			// That opens the file and queues cleanup before the writer thread starts.
			mCheckedDate = DateTime.Now.AddDays(-1);
			CheckDate(DateTime.Now);
			
			mThdFileWriter = new System.Threading.Thread(WriteLog);
			mThdFileWriter.Start();
		}
		
		public void DEBUG( string pLog )
		{
			if( mLevel>eLevel.DEBUG )
			{
				return;
			}
			AddLog( "DEBUG", DateTime.Now, pLog );
		}

		public void INFO( string pLog )
		{
			if( mLevel>eLevel.INFO )
			{
				return;
			}
			AddLog( "INFO", DateTime.Now, pLog );
		}

		public void WARN( string pLog )
		{
			if( mLevel>eLevel.WARN )
			{
				return;
			}
			AddLog( "WARN", DateTime.Now, pLog );
		}

		public void ERROR( string pLog )
		{
			if( mLevel>eLevel.ERROR )
			{
				return;
			}
			AddLog( "ERROR", DateTime.Now, pLog );
		}

		public void XmlLog( string pLog )
		{
			AddLog( DateTime.Now, pLog );
		}
		
		#endregion
		
		#region LogData
		
		/// <summary>
		/// Inner LogData
		/// </summary>
		private class LogData
		    : IDisposable
		{
		    public DateTime	Date;
			public string	Log;
			
		    public void Dispose()
		    {
		    	Log = null;
		    }
		    
		    public LogData()
		    {
		        Date = DateTime.Now;
				Log = string.Empty;
		    }
			
			public LogData(DateTime pDate, string pLog)
		    {
		        Date = DateTime.Now;
				Log = string.Empty;
				
				Date = pDate;
				Log = pLog;
			}

			~LogData()
			{
				this.Dispose();
			}
		}
		
		#endregion
	}
}
