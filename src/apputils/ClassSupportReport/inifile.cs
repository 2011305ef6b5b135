using System;
using System.IO;
using System.Collections;

namespace WelvoFen
{
	// Summary:  Main class for IniParser, the .Net .INI file parser and writer.
	// Example:  
	//   clsIniParser iniparser = new clsIniParser("test.ini");
	//   iniparser.SaveAs("test2.ini");
	public class clsIniParser
	{
		/// <summary>
		/// Used as the hashtable key; struct equality compares Name and Key, so separately built
		/// instances with the same fields match.
		/// </summary>
		struct Section
		{
			public string Name;
			public string Key;
		} 
		private string iniFilename;
		private Hashtable keyTable = new Hashtable();
		
		// Summary:  Default constructor (not very useful).
		public clsIniParser()
		{
			this.iniFilename = "";
		}
		
		// Summary:  Use this constructor to create a new ini object from an existing .ini file.
		// Parameters:  
		//   iniPath:  The path to the .ini file that you want loaded.
		public clsIniParser(String iniPath)
		{
			TextReader iniFile = null;
			string strLine = null;
			string currentRoot = "";
			string[] keyPair = null;
			char[] delimiter = new char[]{'='};

			// Each line is trimmed first, so indentation is ignored. No comment syntax is
			// recognised; such lines are stored as keys.
			if (File.Exists(iniPath)) 
			{
				this.iniFilename = iniPath;
				try
				{
					//Specify the file to read from using the StreamReader. 
					//This will also allow us to set the file encoding.
					iniFile = new StreamReader(iniPath);

					//Read the first line of text
					strLine = iniFile.ReadLine();

					//Continue to read until you reach end of file
					while (strLine != null)
					{
						strLine = strLine.Trim();	//trim the current line

						if (strLine != "") 
						{			//ignore blank lines

							if (strLine.StartsWith("[") && strLine.EndsWith("]"))
							{
								currentRoot = strLine.Substring(1, strLine.Length - 2);
							} 
							else 
							{	
								string value = null;
								// Splits at the first '=' only: "a=b=c" gives key "a" and value
								// "b=c". A line without '=' gets a null value. Spaces around '='
								// are kept, so "a = b" gives key "a " and value " b".
								keyPair = strLine.Split(delimiter, 2);
								Section sec;
								sec.Name = currentRoot;
								sec.Key = keyPair[0];
								if (keyPair.Length > 1)
									value = keyPair[1];
								// A key repeated within one section makes Add throw, and the
								// constructor fails.
								keyTable.Add(sec, value);
							}
						}
						strLine = iniFile.ReadLine();
					} //end while
				}
				catch (Exception ex )
				{
					throw ex ;
				}
				finally
				{
					
					//Close the file.
					if (iniFile != null)
							iniFile.Close();
				}
			} 
			else 
			{
				throw new FileNotFoundException("Cannot find", iniPath);
			}
		}
		
		// Summary:  Returns a list of the section names in an array of strings (objects).
		public String[] GetSections()
		{
			ArrayList sections = new ArrayList();
			// Order follows the hashtable, not the file.
			foreach (Section sec in this.keyTable.Keys)
			{
				if (!sections.Contains(sec.Name))
					sections.Add(sec.Name);
			}
			return (String[]) sections.ToArray(typeof(string));
		}

		// Summary:  Returns a list of keys for a specific section based on a string name.
		public String[] GetKeys(String section)
		{
			ArrayList ret = new ArrayList();
			
			foreach (Section sec in this.keyTable.Keys)
			{
				if (sec.Name == section)
					ret.Add(sec.Key);
			}
			return (String[]) ret.ToArray(typeof(string));
		}

		// Summary:  Returns a value from a specific section and key.
		public string Get(String section, String key)
		{
			Section sec;
			sec.Name = section;
			sec.Key = key;
			// Returns null both for a missing key and for a key stored without '='.
			return  (String) this.keyTable[sec];
		}

		// Summary:  Adds a key:value pair to a section, replacing any existing value for the key.
		public void Add(String section, string key, string value)
		{
			Section sec;
			sec.Name = section;
			sec.Key = key;
			if (this.keyTable.ContainsKey(sec))
				this.keyTable.Remove(sec);
			this.keyTable.Add(sec, value);
		}

		// Summary:  Removes a key:value pair from a section.
		public void Remove(string section, string key)
		{
			Section sec;
			sec.Name = section;
			sec.Key = key;
			if (this.keyTable.ContainsKey(sec))
				this.keyTable.Remove(sec);
		}
		
		// Summary:  Saves the current configuration to the current .ini file.
		public void Save()
		{
			// Only the file-path constructor or a previous SaveAs sets a filename.
			if ("" != this.iniFilename)
				SaveAs(this.iniFilename);
			else
			{
				Exception e = new Exception("No current filename.  You must call SaveAs.");
				throw e;
			}
		}

		// Summary:  Saves the current configuration to a new .ini file.
		public void SaveAs(string newFilename)
		{
			TextWriter iniFile = null;
			ArrayList sections = new ArrayList();
			try
			{
				iniFile = new StreamWriter(newFilename);

				//Write the list of sections found in the file
				foreach (Section sec in this.keyTable.Keys)
				{
					if (!sections.Contains(sec.Name))
						sections.Add(sec.Name);
				} 

				//For each section name that we wrote out, write the key and value
				foreach (String section in sections)
				{
					// print out contents of each sectionName array
					iniFile.WriteLine("[" + section + "]");
					foreach (Section sec in this.keyTable.Keys)
					{
						if (sec.Name == section)
						{								
							string v = (string)keyTable[sec];
							// A null value is written as a bare key, which the constructor reads
							// back as null.
							iniFile.WriteLine(sec.Key + (v == null ? "" : "=" + v));
						}
					}
					iniFile.WriteLine();
				}
			}
			catch (Exception ex )
			{
				throw ex;
			}
			finally
			{ 
				//Close the file.
				if (iniFile != null)
				{
					iniFile.Close();
					// Runs whenever the file was opened, even if writing later threw.
					this.iniFilename = newFilename;
				}
			}
		}
	} //public class clsIniParser
} //namespace WelvoFen
