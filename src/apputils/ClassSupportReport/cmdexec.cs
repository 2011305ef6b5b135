using System.Diagnostics;

// Accesses the Windows 32 command line, including piping back the output of the commands.
namespace WelvoFen
{
  // Summary:  This is the main and only class.
  // It spawns a console command and returns the output.
  public class clsCLExec
	{
    private clsLog _con;
    private string _stdout="";
    private string _stderr="";
    private string _output = "";

    public clsCLExec(clsLog log){_con = log;}
    public clsLog con{get{return _con;} set{_con = value;}}
    public string stdout{get{return _stdout;} set{_stdout = value;}}
    public string stderr{get{return _stderr;} set{_stderr = value;}}
    public string Output{get{return _output;} set{_output = value;}}

    public void Flush()
    {
      _stderr = "";
      _stdout = "";
      Output = "";
    }

    // Summary:  Call this method to run the command line.
    public void Exec(string cmd, string args)
    {
      // Clears the text captured by the previous run, so the properties hold only this command's
      // output.
      Flush();
      if(_con != null)
      {
        con.WriteLine(cmd + " " + args, true);
      }
      Process pProcess = new Process();
      pProcess.StartInfo.FileName = cmd;
      pProcess.StartInfo.Arguments = args;
      // Redirecting stdout and stderr requires the process to be started directly, not through the
      // shell.
      pProcess.StartInfo.UseShellExecute = false;
      pProcess.StartInfo.CreateNoWindow = true;
      pProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
      pProcess.StartInfo.RedirectStandardOutput = true;
      pProcess.StartInfo.RedirectStandardError = true;
      pProcess.Start();
      pProcess.OutputDataReceived += new DataReceivedEventHandler(pProcess_OutputDataReceived	);
      pProcess.ErrorDataReceived += new DataReceivedEventHandler(pProcess_ErrorDataReceived);

      // Both streams are read asynchronously, so neither pipe can fill up and stall the child.
      pProcess.BeginErrorReadLine();
      pProcess.BeginOutputReadLine();
      // With asynchronous reads, the untimed WaitForExit also waits for both streams to reach end
      // of file.
      pProcess.WaitForExit();
    }

    // Summary:  This method redirects stderr to a variable
    private void pProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
    {
      // At end of stream Data is null, so each stream adds one trailing newline. Output
      // interleaves both streams in arrival order.
      _stderr += e.Data + "\n";
      Output += e.Data + "\n";
      if(con != null)
      {
        con.WriteLine(e.Data, false);
      }
    }

    // Summary:  This method redirects stdout to a variable
    private void pProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {
      _stdout += e.Data + "\n";
      Output += e.Data + "\n";
      if(con != null)
      {
        con.WriteLine(e.Data, true);
      }
    }

	}
}
