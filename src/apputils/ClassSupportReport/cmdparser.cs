using System;
using System.Collections;

namespace WelvoFen
{
	/// <summary>
	/// Parses command-line options and their arguments.
	/// </summary>
	public class clsCmdParser
	{
		Hashtable commands = new Hashtable();
		public clsCmdParser(ref string[] args)
		{
			Parse(ref args);
		}
		private void Parse(ref string[] args)
		{
			bool bIsCommandOption = false;
			string command = "";
			ArrayList argslist = new ArrayList();
			// Tokens before the first option belong to no command and are dropped.
			foreach(string s in args)
			{
				if(s.StartsWith("-") || s.StartsWith("/"))
				{
					//it's a command option
					if(bIsCommandOption)
						AddCommand(command, argslist.ToArray());
					bIsCommandOption = true;
					// Only the leading '-' or '/' is removed, e.g. "-objects A B" stores key
					// "objects" with arguments [A, B].
					command = s.Substring(1);
					argslist.Clear();
				}
				else
				{
					argslist.Add(s);
				}
			}
			if(bIsCommandOption)
				AddCommand(command, argslist.ToArray());
		}

		public void AddCommand(string cmd, System.Array parms)
		{
			try
			{
				// A repeated option throws on Add and is ignored, so the first occurrence wins.
				commands.Add(cmd, parms);
			}
			catch{}
		}

		// use GetCommand like this:  int GetCommand(string cmd, out System.Array parms);
		// returns:  returns non-zero if the command was not found
		// cmd:  the command that you would like args for
		// parms:  the arguments array for the command, e.g. -objects A,B,C
		public int GetCommand(string cmd, out System.Array parms)
		{
			// Lookup is case-sensitive. An option given with no arguments stores an empty array,
			// which still counts as found.
			parms = (Array)commands[cmd];
			if(parms == null)
				return 1;
			return 0;
		}

	} // class clsCmdParser
} // namespace WelvoFen
