/*
 * Holds three path settings and, on construction, builds two of them from environment variables;
 * device_report starts null.
 */
using System;

namespace ClassSupportReport
{
  // Summary:  This class holds the settings specified by cls_sup_rpt.ini.
  public class Options
  {
    public string device_report;
    public string class_support;
    public string all_bmp_ids;

    // Summary:  Sets up defaults.
    public Options()
    {
      device_report = null;
      class_support = null;
      all_bmp_ids = null;
      try
      {
        // E.g. BREWMP_TOOLSET of C:\Tools gives C:\Tools\bin\AllBMPIDs.xml.
        all_bmp_ids = System.Environment.GetEnvironmentVariable("BREWMP_TOOLSET") + "\\bin\\AllBMPIDs.xml";
        // A ClsSupRpt folder under the current user's profile directory.
        class_support = System.Environment.GetEnvironmentVariable("USERPROFILE") + "\\ClsSupRpt";
      }
      catch
      {
        Exception e = new Exception("Error: Environment variable BREWMP_TOOLSET does not exist.");
        throw e;
      }
    }
  }
}
