using System;
using System.IO;

namespace WelvoFen
{
	// Summary:  Outputs to a log file.
	public class clsLog
	{

		/// <summary>
		/// Opens no file; output goes to the console only until OpenLog is called.
		/// </summary>
		public clsLog(bool bIsSilentMode, bool bIsVerboseMode)
		{
			silent = bIsSilentMode;
			verbose = bIsVerboseMode;
		}

		// Summary:  This constructor opens the log right away.
		public clsLog(string filename, bool bAppend, bool bIsVerboseMode)
		{
			silent = false;
			verbose = bIsVerboseMode;
			OpenLog(filename, bAppend);
		}

		// Summary:  Call this method to open, or re-open, the log file.
		public void OpenLog(string filename, bool bAppend)
		{
			logfilename = filename;
			try
			{
				// bAppend false truncates an existing file.
				logfile = new StreamWriter(filename, bAppend);
			}
			catch(Exception e)
			{
				Exception ex = new Exception("ERROR: [" + e.Message + "] Cannot open " + filename);
				throw ex;
			}
		}

		// Summary:  Close the current log file.
		public void CloseLog()
		{
			try
			{
				logfile.Flush();
				logfile.Close();
			}
			catch{}
			// Calling this with no open file throws inside the try and is ignored, so it can be
			// called repeatedly.
			logfile = null;
		}

		// Summary:  Writes a line of text to the console (stdout), and to a log file if it is open.
		// Parameters:  
		//   sMsg:  The message to print.
		public void WriteLine(string sMsg, bool bIsVerboseMsg)
		{
			DateTime d = System.DateTime.Now; // it prints time by default
			// Null or whitespace-only messages are dropped here, unlike in Write.
			if(sMsg==null || sMsg.Trim()=="")
				return; // skip empties
			// Silent mode suppresses both the console and the log file.
			if(silent == true)
			{
				return;
			}
			if(verbose == false)
			{
				//not in verbose mode, e.g. verbose == 0
				if(bIsVerboseMsg == true)
				{
					//message is verbose, e.g. bIsVerboseMsg > 0
					return;
				}
			}
			// The timestamp is formatted with the current culture's default date and time format.
			sMsg = d + " " + sMsg; // prepend timestamp
			Console.WriteLine(sMsg);
			if(logfile != null)
				logfile.WriteLine(sMsg);
		}

		// Summary:  Writes a line of text to the console (stdout), and to a log file if it is open.
		// 
		// Parameters:  
		//   sMsg:  The message to print.
		public void Write(string sMsg, bool bIsVerboseMsg)
		{
			if(silent == true)
			{
				return;
			}
			if(verbose == false)
			{
				//not in verbose mode, e.g. verbose == 0
				if(bIsVerboseMsg == true)
				{
					//message is verbose, e.g. bIsVerboseMsg > 0
					return;
				}
			}
			Console.Write(sMsg);
			if(logfile != null)
				logfile.Write(sMsg);
		}

		private bool silent;
		private bool verbose;
		private string logfilename;
		private StreamWriter logfile;
		~clsLog()
		{
			CloseLog();
		}
	} //public class clsLog
}//namespace WelvoFen
