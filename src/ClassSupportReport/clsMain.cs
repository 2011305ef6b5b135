/*
 * Builds a class support report from two input files and writes it both as comma-separated text
 * and as a Word document. Main creates clsReportMain, whose constructor only hands the arguments
 * to the parser, then calls Execute. Execute reads the options in a fixed order (rb, help,
 * verbose, silent, log), creates the log and clsCLExec, validates the input and output paths into
 * an Options object, and calls GenerateClassSupportReport. That method collects referenced IDs
 * from the device report, sorts every class in the all-IDs XML into supported or unverified lists
 * keyed by family and subfamily, and writes them out through Word interop. Validation failures are
 * thrown as plain exceptions, which Main prints before showing the full help.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Xml;

using Microsoft.Office.Interop.Word;

namespace ClassSupportReport
{
	/// <summary>
	/// Summary description for clsMain.
	/// </summary>
	public class clsReportMain
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// The constructor only parses arguments, so the log and command executor stay null
			// until Execute reaches them.
			clsReportMain report = new clsReportMain(args);

			// Every error from Execute, including option validation failures, ends up here; only
			// its message is printed, followed by the help text.
			try
			{
				report.Execute();
			}
			catch(Exception ex)
			{
				// An empty list makes DoHelpCommand print every section, because each section also
				// fires when the list count is zero.
				string[] noparms = new string[0];
				System.Console.WriteLine(ex.Message);
				System.Console.WriteLine("");

				report.DoHelpCommand(noparms);
			}

			// Log is assigned part way through Execute, so it is still null after -help returns
			// early or after a failure before the log step.
			if(report.Log != null)
				report.Log.CloseLog();
		}

		//////////////////////////////////////////////////////////////////////
		// Class constants and and variables

		private WelvoFen.clsCLExec _cl = null;
		private WelvoFen.clsCmdParser _cp = null;
		private WelvoFen.clsLog _log = null;
		private string _logFile = null;
		private bool _bSilent = false;
		private bool _bVerbose = false;
		private bool _fromReportBot = false;

		//////////////////////////////////////////////////////////////////////
		// Constructor
		public clsReportMain(string[] args)
		{
			_cp = new WelvoFen.clsCmdParser(ref args);
		}

		//////////////////////////////////////////////////////////////////////
		// Properties
		public WelvoFen.clsCLExec CL
		{
			get { return _cl; }
		}

		public WelvoFen.clsCmdParser CP
		{
			get { return _cp; }
		}

		public WelvoFen.clsLog Log
		{
			get { return _log; }
		}

		private bool SilentMode
		{
			get { return _bSilent; }
			// Setting silent to true also clears verbose, so -s wins over -v. Setting it to false
			// leaves verbose unchanged.
			set
			{
				if(value == true)
				{
					this.VerboseMode = false;
				}
				_bSilent = value;
			}
		}

		private bool VerboseMode
		{
			get { return _bVerbose; }
			set { _bVerbose = value; }
		}

		private string LogFile
		{
			get { return _logFile; }
			set { _logFile = value; }
		}

		///////////////////////////////////////////////////////////////////////
		// Parses the command line and generates the class support report.
		///////////////////////////////////////////////////////////////////////

		private void Execute()
		{
			Options opts = null;
			Array tmp = null;

			// Do a check for the special report bot case
			if(this.CP.GetCommand("rb", out tmp) == 0)
			{
				this._fromReportBot = true;
			}

			// Handle help first
			if((this.CP.GetCommand("help", out tmp) == 0) ||
				(this.CP.GetCommand("h", out tmp) == 0))
			{
				// Display help and THEN return because
				// we don't want to do anything else
				DoHelpCommand(tmp);
				return;
			}

			// Verbose is read before silent so that the silent setter can still switch it off.
			if(this.CP.GetCommand("verbose", out tmp) == 0 ||
				(this.CP.GetCommand("v", out tmp) == 0))
			{
				// Enable verbose output
				this.VerboseMode = true;
			}

			if(this.CP.GetCommand("silent", out tmp) == 0 ||
				(this.CP.GetCommand("s", out tmp) == 0))
			{
				// Enable silent output - NO output
				this.SilentMode = true;
			}

			// Now check for logging
			if(this.CP.GetCommand("log", out tmp) == 0)
			{
				// The first value is the log path. An optional second value equal to "append",
				// after trimming and ignoring case, keeps the previous log contents. Example:
				// "-log C:\logs\run.txt Append" sets bAppend to true.
				bool bAppend = false;

				if(tmp != null && tmp.Length > 0)
				{
					// make sure the log file we are to use exists
					FileInfo fiLogPath = new FileInfo(tmp.GetValue(0).ToString());

					if(!fiLogPath.Directory.Exists)
					{
						// directory path does not exist, create it now
						Directory.CreateDirectory(fiLogPath.DirectoryName);
					}

					// Now check for the word append - if on then we are to APPEND
					// to the previous log file.
					if(tmp.Length > 1)
					{
						if(tmp.GetValue(1).ToString().Trim().ToLower() == "append")
						{
							// Append to log file
							bAppend = true;
						}
					}

					// A file log gets the verbose flag only; the console log created below also
					// receives the silent flag.
					this._log = new WelvoFen.clsLog(
						fiLogPath.FullName,
						bAppend,
						this.VerboseMode);
				}
				else
				{
					// No log file specified - tell user this
					System.Exception noLogSpec = new Exception(
						"Error: You must specify an output file " +
						"for -log command.");
					throw noLogSpec;
				}
			}
			else
			{
				// No log file to log to - so just dump to the console
				this._log = new WelvoFen.clsLog(this.SilentMode, this.VerboseMode);
			}

			// Must follow log creation because the executor is built with the log.
			this._cl = new WelvoFen.clsCLExec(this.Log);

			// Now process all input file specific entries and check for
			// any missing parameters
			opts = new Options();

			// The file must already exist; its full path is stored so later loads do not depend on
			// the working directory.
			if(this.CP.GetCommand("allbmpids", out tmp) == 0)
			{
				if(tmp != null && tmp.Length > 0)
				{
					// Make sure input file exists
					FileInfo fiPath = new FileInfo(tmp.GetValue(0).ToString());

					if(fiPath.Exists == true)
					{
						opts.all_bmp_ids = fiPath.FullName;
					}
					else
					{
						System.Exception noFile = new Exception(
							"Error: File specified " +
							"for -allbmpids does not exist.");
						throw noFile;
					}
				}
				else
				{
					System.Exception noFileSpec = new Exception(
						"Error: You must specify a file " +
						"for -allbmpids command.");
					throw noFileSpec;
				}
			}

			// This check runs whether or not -allbmpids was given, so a missing option stops the
			// run before any report work.
			if(opts.all_bmp_ids == null)
			{
				System.Exception missingAllBmpids = new Exception(
					"Error: You must specify the -allbmpids command.");
				throw missingAllBmpids;
			}

			// -devrpt is required; the else branch below throws when it is absent.
			if(this.CP.GetCommand("devrpt", out tmp) == 0)
			{
				if(tmp != null && tmp.Length > 0)
				{
					// Make sure input file exists
					FileInfo fiPath = new FileInfo(tmp.GetValue(0).ToString());

					if(fiPath.Exists == true)
					{
						opts.device_report = fiPath.FullName;
					}
					else
					{
						System.Exception noFile = new Exception(
							"Error: File specified " +
							"for -devrpt does not exist.");
						throw noFile;
					}
				}
				else
				{
					System.Exception noFileSpec = new Exception(
						"Error: You must specify a file " +
						"for -devrpt command.");
					throw noFileSpec;
				}
			}
			else
			{
				System.Exception missingDevRpt = new Exception(
					"Error: You must specify the -devrpt command.");
				throw missingDevRpt;
			}

			// -outfile is optional. Without it opts.class_support stays null, the text report goes
			// to the console and no Word file is saved.
			if(this.CP.GetCommand("outfile", out tmp) == 0)
			{
				if(tmp != null && tmp.Length > 0)
				{
					// Make sure the output directory exists
					FileInfo fiPath = new FileInfo(tmp.GetValue(0).ToString());

					if(!fiPath.Directory.Exists)
					{
						// directory path does not exist, create it now
						Directory.CreateDirectory(fiPath.DirectoryName);
					}

					opts.class_support = fiPath.FullName;
				}
				else
				{
					System.Exception noFileSpec = new Exception(
						"Error: You must specify an output file " +
						"for -outfile command.");
					throw noFileSpec;
				}
			}

			try
			{

				GenerateClassSupportReport(opts);
			}
			catch (Exception ex)
			{
				// Any report failure is rethrown with an "Error: " prefix on its message for Main
				// to print.
				System.Exception reportError = new Exception("Error: " + ex.Message);
				throw reportError;
			}
		}

		///////////////////////////////////////////////////////////////////////
		// Creates help text either for entire utility or for
		// specific command.
		///////////////////////////////////////////////////////////////////////
		private void DoHelpCommand(Array parms)
		{
			Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
			ArrayList aCmds = new ArrayList(parms);

			if(!this._fromReportBot)
			{
				System.Console.WriteLine("ClassSupportReport.exe Version: " +
					appVersion.ToString());
				System.Console.WriteLine("");
				System.Console.WriteLine("Usage: ClassSupportReport [option]...");
			}
			else
			{
				System.Console.WriteLine("Usage: reportbot classSupportReport [option]...");
			}
			System.Console.WriteLine("");

			// Add in general commands that have nothing to do with
			// the files or anything like that.

			if(((aCmds.Count == 0) ||
				(aCmds.Contains("help"))) ||
				(aCmds.Contains("h")))
			{
				System.Console.WriteLine("  -help or -h [command] : Displays utility help in " +
					"the command window.");
				System.Console.WriteLine("                          Note: Nothing else will be " +
					"performed.");
			}

			if((aCmds.Count == 0) || (aCmds.Contains("verbose") ||
				(aCmds.Contains("v"))))
			{
				System.Console.WriteLine("  -v or -verbose        : (Optional) " +
					"Enables verbose messages from the");
				System.Console.WriteLine("                          project " +
					"creation process.");
			}

			// This section prints only the note that -s overrides -v.
			if((aCmds.Count == 0) || (aCmds.Contains("silent") ||
				(aCmds.Contains("s"))))
			{
				System.Console.WriteLine("                          Note: if -v and -s are " +
					"used at the same time -s");
				System.Console.WriteLine("                          overrides -v.");
			}

			if((aCmds.Count == 0) ||(aCmds.Contains("log")))
			{
				// Report bot callers pass values with "=", so the usage line is shown in that
				// form.
				if(!this._fromReportBot)
				{
					System.Console.WriteLine("  -log <file> [append]  : (Optional) Write all " +
						"status messages, errors, etc.");
				}
				else
				{
					System.Console.WriteLine("  -log=<file> [append]  : (Optional) Write all " +
						"status messages, errors, etc.");
				}
				System.Console.WriteLine("                          to a log file where <file> " +
					"is the full path to the");
				System.Console.WriteLine("                          file where logging output is to " +
					"be stored.");
				System.Console.WriteLine("                          Note: Specify 'append' if " +
					"the logging output from");
				System.Console.WriteLine("                          previous runs is to be " +
					"preserved.");
			}

			// The blank line separates general options from the file options, and is printed only
			// in the full help.
			if(aCmds.Count == 0)
			{
				System.Console.WriteLine("");
			}

			if((aCmds.Count == 0) ||(aCmds.Contains("allbmpids")))
			{
				if(!this._fromReportBot)
				{
					System.Console.WriteLine("  -allbmpids <file>     : (optional) AllBMPIDs.xml " +
						"file location.");
				}
				else
				{
					System.Console.WriteLine("  -allbmpids=<file>     : (optional) AllBMPIDs.xml " +
						"file location.");
				}
			}

			if((aCmds.Count == 0) ||(aCmds.Contains("devrpt")))
			{
				if(!this._fromReportBot)
				{
					System.Console.WriteLine("  -devrpt <file>        : Device report file location.");
				}
				else
				{
					System.Console.WriteLine("  -devrpt=<file>        : Device report file location.");
				}
			}

			if((aCmds.Count == 0) ||(aCmds.Contains("outfile")))
			{
				if(!this._fromReportBot)
				{
					System.Console.WriteLine("  -outfile <file>       : (optional) File " +
						"location of the reports produced.");
				}
				else
				{
					System.Console.WriteLine("  -outfile=<file>       : (optional) File " +
						"location of the reports produced.");
				}
			}
		}

		/// <summary>
		/// Builds both ID lists from the device report, groups the all-IDs classes, then writes raw
		/// CSV rows, a CSV header and per-key rows while building one Word table per family and
		/// subfamily.
		/// </summary>
		private void GenerateClassSupportReport(Options opts)
		{

			// Both tables are keyed by "family,subfamily" and hold ArrayLists of IDs. Whenever a
			// key is added to one table, the other gets at least an empty list, so the keys of
			// supported cover every key.
			Hashtable supported = new Hashtable();
			Hashtable unverified = new Hashtable();

			TextWriter sw;

			if(opts.class_support!=null)
			{
				FileInfo file = new FileInfo(opts.class_support);
				if(!Directory.Exists(file.DirectoryName))
				{
					Directory.CreateDirectory(file.DirectoryName);
					Log.WriteLine("Output Directory Created " + file.DirectoryName, true);
				}
				sw = new StreamWriter(opts.class_support);
				Log.WriteLine("Creating output files in " + file.DirectoryName, true);
			}
			else
			{
				sw = System.Console.Out;
				Log.WriteLine("Output to console...", true);
			}

			ArrayList BMPIDs = new ArrayList();
			ArrayList unreferencedIDs = new ArrayList();

			// The file extension chooses the parser. With any other extension both lists stay
			// empty, so every class ends up unverified.
			if(opts.device_report.EndsWith(".csv"))
			{
				StreamReader file = new System.IO.StreamReader(opts.device_report);
				Log.WriteLine("Parsing " + opts.device_report, true);
				string line;

				while((line = file.ReadLine()) != null)
				{
					// The fourth field is the ID, and the row counts as referenced when the last
					// field contains "Yes". Example: "a,b,c,ID1,Yes" adds "ID1" to BMPIDs. A row
					// with fewer than four fields throws, and the error reaches the user with the
					// "Error: " prefix.
					string[] sublines = line.Split(',');
					if(sublines[(sublines.Length) - 1].Contains("Yes"))
						BMPIDs.Add(sublines[3].Trim());
					else
						unreferencedIDs.Add(sublines[3].Trim());
				}
				file.Close();
			}
			else if(opts.device_report.EndsWith(".xml"))
			{
				XmlDocument packageXML = new XmlDocument();
				// With no resolver, the XML loader does not fetch external DTDs or entities.
				packageXML.XmlResolver = null;
				packageXML.Load(opts.device_report);

				Log.WriteLine("Parsing " + opts.device_report, true);

				// Each loop searches the whole document, not its parent node, so every BMPId is
				// visited once per BMPINFO and BrewHeaderDataList pair. Two BMPINFO elements and
				// one list would add each ID twice.
				foreach(XmlNode bmpInfo in packageXML.GetElementsByTagName("BMPINFO"))
				{
					foreach(XmlNode headerDataList in packageXML.GetElementsByTagName("BrewHeaderDataList"))
					{
						foreach(XmlNode classInfo in packageXML.GetElementsByTagName("BMPId"))
						{
							// GetNamedItem returns null for a missing attribute, so an element
							// lacking any of these four attributes throws here.
							string fam = classInfo.Attributes.GetNamedItem("family").Value;
							string subfam = classInfo.Attributes.GetNamedItem("subfamily").Value;
							string path = classInfo.Attributes.GetNamedItem("path").Value;
							string msid = classInfo.Attributes.GetNamedItem("name").Value;

							// Entries whose family is "unknown" are left out of both lists.
							if(fam != "unknown")
							{
								if(path.Contains("Yes"))
									BMPIDs.Add(msid);
								else
									unreferencedIDs.Add(msid);
							}
						}
					}
				}

				packageXML = null;
			}

			XmlDocument allBmpIDsXML = new XmlDocument();
			allBmpIDsXML.XmlResolver = null;
			allBmpIDsXML.Load(opts.all_bmp_ids);
			Log.WriteLine("Parsing " + opts.all_bmp_ids, true);

			foreach(XmlNode allBmpIdDoc in allBmpIDsXML.GetElementsByTagName("BMPIDs"))
			{
				foreach(XmlNode classList in allBmpIDsXML.GetElementsByTagName("classes"))
				{
					foreach(XmlNode bmpClass in allBmpIDsXML.GetElementsByTagName("class"))
					{
						string fam = bmpClass.Attributes.GetNamedItem("family").Value;
						string subfam = bmpClass.Attributes.GetNamedItem("subfamily").Value;
						string bmpID = bmpClass.Attributes.GetNamedItem("id").Value;

						// Example: family "A" and subfamily "B" give the key "A,B", which the
						// output code later splits back into two columns.
						string key = fam+","+subfam;

						// Every class is written as a raw row before grouping, including classes
						// skipped by the next check.
						sw.WriteLine(key+","+bmpID);

						// The key is just "," when both attributes are empty, and such classes are
						// not grouped.
						if(key.Trim()==",")
						{
							continue;
						}
						// ArrayList.Contains compares the strings with their own equality, so IDs
						// must match exactly, including case.
						if(BMPIDs.Contains(bmpID))  //We found it, so this ID is verified to work
						{
							//add it to supported list
							if(supported.ContainsKey(key))
							{
								ArrayList oldList = supported[key] as ArrayList;
								oldList.Add(bmpID);
								supported[key] = oldList;
							}
							else
							{
								ArrayList newList  = new ArrayList();
								// The empty unverified list makes sure the key has an entry in
								// both tables. The same is done for supported below.
								if(!unverified.ContainsKey(key))
								{
									unverified[key] = new ArrayList();
								}
								newList.Add(bmpID);
								supported[key]  = newList;
							}
						}
						else
						{

							if(unverified.ContainsKey(key))
							{
								ArrayList oldList =  unverified[key] as ArrayList;
								oldList.Add(bmpID);
								unverified[key] = oldList;
							}
							else
							{
								ArrayList newList = new ArrayList();
								if(!supported.ContainsKey(key))
								{
									supported[key] = new ArrayList();
								}
								newList.Add(bmpID);
								unreferencedIDs.Add(bmpID);
								unverified[key] = newList;
							}
						}
					}
				}
			}


			allBmpIDsXML = null;

			Log.WriteLine("Creating Class Support Report docs...", true);

			// This header comes after the raw rows already written above.
			sw.Write("Family,Subfamily,Supported Classes,Unverified Classes\n");

			// Starts Word through COM. Missing.Value fills every optional parameter that is not
			// set.
			Microsoft.Office.Interop.Word.Application app = new
				Microsoft.Office.Interop.Word.ApplicationClass();
			Microsoft.Office.Interop.Word.Documents docs = app.Documents;

			object missing = Missing.Value;

			Microsoft.Office.Interop.Word.Document doc = docs.Add(ref missing,
				ref missing, ref missing, ref missing);

			doc.PageSetup.Orientation = Microsoft.Office.Interop.Word.WdOrientation.wdOrientPortrait;
			// Margins are in points, so 20 gives narrow margins on every side.
			doc.PageSetup.LeftMargin = 20;
			doc.PageSetup.TopMargin = 20;
			doc.PageSetup.BottomMargin = 20;
			doc.PageSetup.RightMargin = 20;

			doc.Content.Font.Name = "Arial";
			doc.Content.Font.Size = 8f;
			doc.Content.Font.Bold = 1;

			doc.Content.Paragraphs.TabStops.Add(100, ref missing, ref missing);


			// Sorting uses the default string comparer, so families appear in alphabetical order
			// in both outputs.
			ArrayList bmpKeys = new ArrayList(supported.Keys);

			bmpKeys.Sort();

			Microsoft.Office.Interop.Word.Selection selection = app.Selection;
			// The header has five tab-separated columns, matching the five comma-separated fields
			// built for each row below.
			string header = "Family\tSubfamily\tSupported Classes\tUnsupported Classes\tUnverified Classes";

			selection.InsertAfter(header);
			Microsoft.Office.Interop.Word.Range	 range = selection.Range;
			range.Select();

			// Turns the selected header text into a one-row table, splitting on tabs.
			Table supportedTable = selection.ConvertToTable("\t", missing, missing, missing
				, Microsoft.Office.Interop.Word.WdTableFormat.wdTableFormatSimple3, missing, missing
				, missing, missing, missing, missing, missing, missing, missing, 0
				, missing);

			supportedTable.AutoFormat(WdTableFormat.wdTableFormatSimple3, missing, missing, missing, missing, missing, true, missing
				, true, missing);


			foreach(string dictKey in bmpKeys)
			{
				ArrayList supportedClasses = supported[dictKey] as ArrayList;
				ArrayList unverifiedClasses = unverified[dictKey] as ArrayList;

				int supportedIDCount = 0;

				if(supportedClasses!=null)
					supportedIDCount = supportedClasses.Count;

				int unverifiedIDCount = 0;

				if(unverifiedClasses!=null)
					unverifiedIDCount = unverifiedClasses.Count;

				// The key needs as many rows as its longer list. Example: supported [S1,S2] and
				// unverified [U1] give "A,B,S1,,U1\n,,S2,,\n". Rows after the first start with ","
				// to leave family and subfamily empty, and the fourth field stays empty for the
				// unsupported column.
				int highestrowcount = supportedIDCount;

				if(highestrowcount < unverifiedIDCount)
					highestrowcount = unverifiedIDCount;

				string[] famNsubfam = dictKey.Split(',');
				string line = famNsubfam[0] + "," + famNsubfam[1];

				int addnewline = 0;
				for(int i=0; i<highestrowcount; i++)
				{

					if(addnewline!=0)
						line += ",";

					if(i<supportedIDCount)
						line+=","+supportedClasses[i].ToString();
					else
						line+=",";

					if(i<unverifiedIDCount)
						line+=",,"+unverifiedClasses[i].ToString();
					else
						line+=",,";

					line+="\n";
					addnewline = 1;
				}

				sw.Write(line);

				selection=app.Selection;
				// A value of 0 is wdCollapseEnd, so the new text goes after the previous table
				// instead of replacing it.
				object tmpout = 0;
				selection.Collapse(ref tmpout);
				selection.InsertAfter(line);
				object separator=",";
				Microsoft.Office.Interop.Word.WdTableFormat tableFormat = Microsoft.Office.Interop.Word.WdTableFormat.wdTableFormatSimple3;
				object applyBorders = Missing.Value;
				object applyShading = Missing.Value;
				object applyFont = Missing.Value;
				object applyColor = Missing.Value;
				object applyHeadingRows = Missing.Value;
				object applyLastRow = Missing.Value;
				object applyFirstColumn = Missing.Value;
				object applyLastColumn = Missing.Value;
				object autofit = Missing.Value;
				object autoFitBehavior = 0;
				object defaultTableBehavior = Missing.Value;
				// Each key becomes its own table, split on commas, placed after the header table
				// rather than merged into it.
				Table table = selection.ConvertToTable(separator, missing, missing, missing,
					tableFormat, applyBorders, applyShading, applyFont, applyColor,
					applyHeadingRows, applyLastRow, applyFirstColumn, applyLastColumn,
					autofit, autoFitBehavior, defaultTableBehavior);


				object format = WdTableFormat.wdTableFormatSimple3;
				object formatLastRow = true;
				object formatLastColumn = true;

				table.AutoFormat(ref format, ref applyBorders, ref applyShading, ref applyFont,
					ref applyColor, ref applyHeadingRows, ref formatLastRow, ref applyFirstColumn,
					ref formatLastColumn, ref autofit);

				line = "";
			}

			sw.Close();
			// Word is made visible and not closed here, so the generated document stays open for
			// the user.
			app.Visible = true;

			// After the file is completed, convert it to a doc file
			if(opts.class_support != null)
			{
				// Every ".csv" in the path is replaced, e.g. "C:\out\report.csv" becomes
				// "C:\out\report.doc". A path without ".csv" is left unchanged, so the document is
				// saved under the text file's own name.
				object strNewName = opts.class_support.Replace(".csv",".doc");

				doc.SaveAs(ref strNewName, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
					ref missing);
			}
		}
	}
}
