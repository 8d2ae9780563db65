/*
 * Holds one shared NTLog for the process. Configure loads the log4net XML configuration from
 * PathLog, creates the logger named LogName, stores it in log and returns it. Until Configure
 * runs, log is null.
 */
using System;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Core;
using log4net.Appender;
using log4net.Layout;
using log4net.Config;

namespace _cyneVo
{
    public static class Log5NetLocal
    {
        static private NTLog _log;

        static public NTLog log
        {
            get { return _log; }
            set { _log = value; }
        }

        static public NTLog Configure(String PathLog, String LogName = "file")
        {


            NTLog.Configure(PathLog);
            log = new NTLog(LogName);

            return log;

        }

       
    }
}
