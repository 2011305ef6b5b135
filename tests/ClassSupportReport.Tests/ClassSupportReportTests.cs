/*
 * End-to-end checks for the ClassSupportReport command-line program, plus direct checks of two of
 * its helper classes. Most tests make a fresh temp folder with NewDir and launch the built program
 * there through Run as a separate dotnet process. They then compare its printed output, or the
 * files it wrote, against expected text. Report chains these steps for the common case of writing
 * out/report.csv. The INI parser and command runner tests call WelvoFen classes in-process
 * instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ClassSupportReport.Tests
{
	public class ClassSupportReportTests
	{
		/// <summary>
		/// Six class ids across four families; the last has empty family and subfamily, and the CSV
		/// device report test expects it not to appear in the output.
		/// </summary>
		const string AllBmpIds = @"<BMPIDs><classes>
	<class family=""Audio"" subfamily=""Codec"" id=""0x0101""/>
	<class family=""Audio"" subfamily=""Codec"" id=""0x0102""/>
	<class family=""Audio"" subfamily=""Codec"" id=""0x0103""/>
	<class family=""Video"" subfamily=""Player"" id=""0x0201""/>
	<class family=""Net"" subfamily=""Socket"" id=""0x0301""/>
	<class family="""" subfamily="""" id=""0x0401""/>
</classes></BMPIDs>";

		/// <summary>
		/// Each line is family, subfamily, name, class id and a Yes/No flag; 0x0102 is No and
		/// 0x0201 is absent, which decides the column each lands in.
		/// </summary>
		const string DeviceCsv = "Audio,Codec,A,0x0101,Yes\nAudio,Codec,B,0x0102,No\n" +
			"Audio,Codec,C,0x0103,Yes\nNet,Socket,D,0x0301,Yes\nMisc,None,E,0x0401,Yes\n";

		// A temp folder holding AllBMPIDs.xml and dev.csv, as a user's would.
		static string NewDir()
		{
			// The N format gives 32 hex digits without hyphens, so each test gets its own folder
			// and parallel tests don't share files.
			string dir = Path.Combine(Path.GetTempPath(), "csr-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "AllBMPIDs.xml"), AllBmpIds);
			File.WriteAllText(Path.Combine(dir, "dev.csv"), DeviceCsv);
			return dir;
		}

		// Runs the built program in dir with args, as a separate process, and returns what it printed.
		static string Run(string dir, params string[] args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("dotnet");
			// The assembly that defines clsLog is the program itself, so dotnet runs that file as
			// the app.
			psi.ArgumentList.Add(typeof(WelvoFen.clsLog).Assembly.Location);
			foreach(string a in args)
				psi.ArgumentList.Add(a);
			// Relative paths in args, such as out/report.csv or logs/run.log, resolve inside dir.
			psi.WorkingDirectory = dir;
			psi.RedirectStandardOutput = true;
			using(Process p = Process.Start(psi))
			{
				// Reading all output before WaitForExit keeps the child from blocking on a full
				// pipe; only stdout is captured, so the error and usage checks expect that text
				// there.
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}

		static string Report(string dir, string devrpt)
		{
			Run(dir, "-allbmpids", "AllBMPIDs.xml", "-devrpt", devrpt, "-outfile", "out/report.csv");
			// NewDir doesn't make the out folder, so this read relies on the program creating it.
			return File.ReadAllText(Path.Combine(dir, "out", "report.csv"));
		}

		[Fact]
		public void CsvDeviceReportWritesRowsToCsvAndDoc()
		{
			string dir = NewDir();
			// Columns run family, subfamily, supported, unsupported, unverified: 0x0101 and 0x0103
			// are Yes so supported, while 0x0102 (No) and 0x0201 (missing) land last; the second
			// Audio/Codec id gets a row with blank family and subfamily.
			string rows = "Audio,Codec,0x0101,,0x0102\n,,0x0103,,\nNet,Socket,0x0301,,\nVideo,Player,,,0x0201\n";

			// EndsWith allows lines before the header; report.doc is expected beside report.csv,
			// with a tab-separated header and the same comma rows.
			Assert.EndsWith("Family,Subfamily,Supported Classes,Unverified Classes\n" + rows, Report(dir, "dev.csv"));
			Assert.Equal("Family\tSubfamily\tSupported Classes\tUnsupported Classes\tUnverified Classes\n" + rows,
				File.ReadAllText(Path.Combine(dir, "out", "report.doc")));
		}

		[Fact]
		public void XmlDeviceReportSkipsUnknownFamily()
		{
			string dir = NewDir();
			File.WriteAllText(Path.Combine(dir, "dev.xml"), @"<BMPINFO><BrewHeaderDataList>
	<BMPId family=""unknown"" subfamily=""x"" path=""Yes"" name=""0x0101""/>
	<BMPId family=""Net"" subfamily=""Socket"" path=""Yes"" name=""0x0301""/>
</BrewHeaderDataList></BMPINFO>");

			string csv = Report(dir, "dev.xml");

			// The unknown family entry is skipped, so 0x0101 counts as missing and lands in the
			// last column.
			Assert.Contains("\nAudio,Codec,,,0x0101\n", csv);
			Assert.Contains("\nNet,Socket,0x0301,,\n", csv);
		}

		[Fact]
		public void HelpPrintsFullUsageOneEntryOrReportBotForm()
		{
			string dir = NewDir();

			string full = Run(dir, "-h");
			Assert.Contains("Usage: ClassSupportReport [option]...", full);
			Assert.Contains("-log <file> [append]", full);
			Assert.Contains("-devrpt <file>", full);

			string log = Run(dir, "-h", "log");
			Assert.Contains("-log <file> [append]", log);
			Assert.DoesNotContain("-devrpt", log);
			Assert.DoesNotContain("-help or -h", log);

			// With -rb before -h, usage switches to the reportbot form with name=value options.
			string bot = Run(dir, "-rb", "-h");
			Assert.Contains("Usage: reportbot classSupportReport [option]...", bot);
			Assert.Contains("-devrpt=<file>", bot);
		}

		[Theory]
		[InlineData("Error: You must specify the -devrpt command.", "-allbmpids", "AllBMPIDs.xml")]
		[InlineData("Error: File specified for -devrpt does not exist.", "-allbmpids", "AllBMPIDs.xml", "-devrpt", "none.csv")]
		[InlineData("Error: You must specify a file for -devrpt command.", "-allbmpids", "AllBMPIDs.xml", "-devrpt")]
		[InlineData("Error: You must specify an output file for -log command.", "-log")]
		public void MistakePrintsErrorThenUsage(string error, params string[] args)
		{
			string output = Run(NewDir(), args);

			// The error line comes first, then the full usage text.
			Assert.StartsWith(error + "\n", output);
			Assert.Contains("Usage: ClassSupportReport [option]...", output);
		}

		[Fact]
		public void VerbosePrintsProgressAndSilentOverridesIt()
		{
			string dir = NewDir();

			Assert.Contains("Creating Class Support Report docs...",
				Run(dir, "-allbmpids", "AllBMPIDs.xml", "-devrpt", "dev.csv", "-outfile", "r.csv", "-v"));
			// The -s given after -v silences all output.
			Assert.Equal("", Run(dir, "-allbmpids", "AllBMPIDs.xml", "-devrpt", "dev.csv", "-outfile", "r.csv", "-v", "-s"));
		}

		[Fact]
		public void LogFileKeepsProgressLinesAndAppendAddsToThem()
		{
			string dir = NewDir();
			string first = Run(dir, "-allbmpids", "AllBMPIDs.xml", "-devrpt", "dev.csv", "-outfile", "r.csv",
				"-log", "logs/run.log", "-v");
			string second = Run(dir, "-allbmpids", "AllBMPIDs.xml", "-devrpt", "dev.csv", "-outfile", "r.csv",
				"-log", "logs/run.log", "append", "-v");

			Assert.Contains("Parsing ", first);
			// The log holds exactly what was printed, and append adds the second run after the
			// first instead of replacing it.
			Assert.Equal(first + second, File.ReadAllText(Path.Combine(dir, "logs", "run.log")));
		}

		[Fact]
		public void IniParserReadsAddsRemovesAndSaves()
		{
			string dir = NewDir();
			string ini = Path.Combine(dir, "a.ini");
			// The line out=a=b checks that only the first equals sign splits key from value;
			// verbose has no equals sign and should load as a key with a null value.
			File.WriteAllText(ini, "[paths]\ndevrpt=dev.csv\nout=a=b\n\n[flags]\nverbose\n");

			WelvoFen.clsIniParser parser = new WelvoFen.clsIniParser(ini);
			// Sections and keys are sorted before comparing, since the test does not rely on their
			// order.
			Assert.Equal(new[] { "flags", "paths" }, Sorted(parser.GetSections()));
			Assert.Equal(new[] { "devrpt", "out" }, Sorted(parser.GetKeys("paths")));
			Assert.Equal("a=b", parser.Get("paths", "out"));
			Assert.Null(parser.Get("flags", "verbose"));

			parser.Add("paths", "devrpt", "other.xml");
			parser.Remove("paths", "out");
			parser.SaveAs(Path.Combine(dir, "b.ini"));
			WelvoFen.clsIniParser saved = new WelvoFen.clsIniParser(Path.Combine(dir, "b.ini"));
			Assert.Equal("other.xml", saved.Get("paths", "devrpt"));
			Assert.Equal(new[] { "devrpt" }, saved.GetKeys("paths"));
			Assert.Equal(new[] { "verbose" }, saved.GetKeys("flags"));

			// A missing file makes the constructor throw.
			Assert.Throws<FileNotFoundException>(() => new WelvoFen.clsIniParser(Path.Combine(dir, "none.ini")));
		}

		static string[] Sorted(string[] items)
		{
			Array.Sort(items);
			return items;
		}

		[Fact]
		public void CommandRunnerKeepsStdoutAndStderrApart()
		{
			WelvoFen.clsCLExec exec = new WelvoFen.clsCLExec(null);

			// The command runs through sh, so this test needs that shell on the path.
			exec.Exec("sh", "-c \"echo out; echo err 1>&2\"");

			Assert.Contains("out", exec.stdout);
			Assert.DoesNotContain("err", exec.stdout);
			Assert.Contains("err", exec.stderr);
			Assert.DoesNotContain("out", exec.stderr);
		}
	}
}
