/*
 * Wraps a named log4net logger with helpers that trace methods, parameters, object properties and
 * exceptions. Configure loads the log4net XML file, and each instance forwards to
 * LogManager.GetLogger with its name. The Trace helpers format text and send it at Debug level.
 * The exception helpers write an Error marker line followed by a Fatal entry holding the whole
 * inner-exception chain. TraceExceptionFunctionTime also writes that chain to the Windows event
 * log, where failures are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Core;
using log4net.Appender;
using log4net.Layout;
using log4net.Config;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Collections;

namespace _cyneVo
{
    public sealed class NTLog
    {
        private string name;

        private ILog log = null;
        /// <summary>
        /// Instances created with the same name share one underlying log4net logger.
        /// </summary>
        public NTLog(string name)
        {
            this.name = name;
            this.log = LogManager.GetLogger(name);
        }

        /// <summary>
        /// A null or empty path throws ArgumentException; otherwise XmlConfigurator reads the XML
        /// file as the process-wide configuration.
        /// </summary>
        public static void Configure(String path)
        {
            if (path != null && path != "")
                XmlConfigurator.Configure(new System.IO.FileInfo(path));
            else
                throw new ArgumentException("path ne contient pas une url valide", "path");

        }





        public void TraceMethod()
        {
            // Index 2 skips this overload and TraceMethod(int), so it reaches the method that
            // called TraceMethod().
            TraceMethod(2);
        }

        /// <summary>
        /// index counts stack frames from this method, where 0 is TraceMethod(int) itself, so a
        /// direct call with 1 logs its caller. The line has the form Orders.Save(Int32 id,String
        /// note).
        /// </summary>
        public void TraceMethod(int index)
        {
            StackTrace trace = new StackTrace();
            StackFrame frame = trace.GetFrame(index);
            MethodBase method = frame.GetMethod();
            string line = FormatMethod(method);
            log.Debug(line);
        }

        /// <summary>
        /// Writes the name, runtime type and value at Debug level, with a layout that depends on
        /// what kind of value it is.
        /// </summary>
        public void TraceParameter(string name, object value)
        {
            if(value == null)
            {
                string line = name + " = null";
                this.Debug(line);
            }
            else if( value is string)
            {
                // Strings are tested before IEnumerable because a string is also IEnumerable of
                // char and would otherwise print char by char. The value is quoted with a trailing
                // space, for example code : System.String = "AB12" .
                string line = value.GetType().ToString();
                line = name + " : " + line + " = \"" + ((value == null) ? null : value.ToString()) + "\" ";
                this.Debug(line);
            }
            else if(value is DateTime)
            {
                string line = value.GetType().ToString();
                line = name + " : " + line + " = " + ((DateTime)value).ToString("dd/MM/yyyy HH:mm:ss.ffff");
                this.Debug(line);
            }
            else if(value is IEnumerable)
            {
                // Items are separated by spaces inside braces; for example, int[] {1, 2} gives ids
                // : System.Int32[] = { 1 2 }.
                string line = value.GetType().ToString();
                line = name + " : " + line + " = { ";
                foreach (var item in (value as IEnumerable))
                {
                    line = line + (item ?? "null") + " ";
                }
                line = line + "}";
                this.Debug(line);

            }
            else
            {
                string line = value.GetType().ToString();
                line = name + " : " + line + " = " + value.ToString();
                this.Debug(line);
            }
            
        }

        /// <summary>
        /// Writes the marker at Error and the full exception chain at Fatal, as two separate log
        /// entries.
        /// </summary>
        public void TraceException(Exception exception)
        {
            this.Error("!!!!!! EXCEPTION LEVEE!!!!!!");
            string line = "\r\n\r\n" + GetExceptionMessage(exception);
            log.Fatal(line);
        }

        /// <summary>
        /// Writes the same two entries as TraceException, adding the method name and the current
        /// time in the current culture's format, and then also sends the chain to the event log.
        /// </summary>
        public void TraceExceptionFunctionTime(string strFunctionName,  Exception ex)
        {
            this.Error("Exception levée dans la méthode : " + strFunctionName);
            log.Fatal("\r\n\r\n" + DateTime.Now.ToString() + " :   Erreur dans la méthode : " + strFunctionName + " : \r\n" +
                GetExceptionMessage(ex) + "\r\n\r\n");

            this.EventViewer(ex);
            
        }

        /// <summary>
        /// Throws on a null format or a null args before formatting. A call with no arguments
        /// passes an empty args array, which is allowed.
        /// </summary>
        public void Trace(string format, params object[] args)
        {
            if (format == null) throw new ArgumentNullException("format");
            if (args == null) throw new ArgumentNullException("args");
            string message = string.Format(format, args);
            this.Debug(message);
        }

        private void TraceFrame(StackFrame frame)
        {
            MethodBase method = frame.GetMethod();
            string line = FormatMethod(method);
            this.Debug("##frame : " + line);
        }

        private void TraceStack()
        {
            StackTrace trace = new StackTrace();
            // Starts at frame 1 to skip TraceStack itself, then logs every caller up to the top of
            // the stack.
            for (int i = 1; i < trace.FrameCount; i++)
            {
                TraceFrame(trace.GetFrame(i));
            }
        }

        public void Debug(string message)
        {
            log.Debug(message);
        }

        /// <summary>
        /// Unlike Trace, this overload does no null checks, and a bad format throws FormatException
        /// from String.Format.
        /// </summary>
        public void Debug(string message, params object[] args)
        {
            log.Debug(String.Format(message, args));
        }

        public void Info(string message)
        {
            log.Info(message);
        }

        public void Error(string message)
        {
            log.Error(message);

        }

        public void Warn(string message)
        {
            log.Warn(message);
        }

        public void Fatal(string message)
        {
            log.Fatal(message);
        }

        /// <summary>
        /// Obtient le message complet d'un exception
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        private static string GetExceptionMessage(Exception exception)
        {
            // Walks from the outer exception through each InnerException and writes the type,
            // source, message and stack trace of each level, with a blank line between levels. A
            // null exception yields an empty string.
            StringBuilder builder = new StringBuilder(1024);
            while (exception != null)
            {
                builder.AppendLine(exception.GetType().ToString());
                builder.AppendLine(exception.Source);
                builder.AppendLine(exception.Message);
                builder.AppendLine(exception.StackTrace);
                builder.AppendLine();
                exception = exception.InnerException;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes the exception chain as an Error entry in the Windows event log. The event source
        /// name is the exception's Source, or "Source inconnue" when it has none.
        /// </summary>
        private void EventViewer(Exception exception)
        {
            // Every exception in this method is swallowed, so a failing event log never disturbs a
            // caller that is already handling an error.
            EventLog myLog = null;
            try
            {
                long maxRegistrySize = 2048;
                String source = "";
                myLog = new EventLog("NT_Exception");

                if (exception.Source != null)
                    source = exception.Source;
                else
                    source = "Source inconnue";

                // A missing source is registered under the log NT_Exception. Registering sources
                // usually needs administrative rights, and a refusal lands in the empty catch.
                if (!EventLog.SourceExists(source))
                {
                    EventLog.CreateEventSource(source, "NT_Exception");

                    // Sets the NT_Exception log to 2048 KB with OverwriteAsNeeded.
                    myLog.MaximumKilobytes = maxRegistrySize;
                    myLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 2);

                }
                // WriteEntry writes the entry under this source name.
                myLog.Source = source;

                String sMessage = GetExceptionMessage(exception);
                myLog.WriteEntry(sMessage, EventLogEntryType.Error);
            }
            catch
            {

            }
            finally
            {
                if (myLog != null)
                    myLog.Dispose();
            }
        }

        private static string FormatFrame(StackFrame frame)
        {
            StringBuilder builder = new StringBuilder(256);
            builder.Append(frame.GetFileName());
            builder.Append("  line ");
            builder.Append(frame.GetFileLineNumber());
            builder.Append(" ");
            AppendMethod(builder, frame.GetMethod());
            return builder.ToString();
        }

        private static string FormatMethod(MethodBase method)
        {
            StringBuilder builder = new StringBuilder(256);
            AppendMethod(builder, method);
            return builder.ToString();
        }

        /// <summary>
        /// Appends Type.Method(ParamType name,...), with commas and no spaces between parameters.
        /// If reflection throws partway, the text appended so far stays in sb.
        /// </summary>
        private static void AppendMethod(StringBuilder sb, MethodBase method)
        {
            try
            {
                sb.Append(method.ReflectedType.Name);
                sb.Append('.');
                sb.Append(method.Name);
                sb.Append('(');
                bool first = true;
                foreach (ParameterInfo parameter in method.GetParameters())
                {
                    if (first)
                        first = false;
                    else
                        sb.Append(',');
                    sb.Append(parameter.ParameterType.Name);
                    sb.Append(' ');
                    sb.Append(parameter.Name);
                }
                sb.Append(')');
            }
            catch
            {

            }
        }

        /// <summary>
        /// Logs each public property of obj at Debug as trace.Property: value, with null shown as
        /// empty.
        /// </summary>
        public static void TraceDebug(NTLog log, string trace, Object obj)
        {
            try
            {
                Type type = obj.GetType();
                PropertyInfo[] pi = type.GetProperties();
                foreach (PropertyInfo p in pi)
                {
                    Object prop = p.GetValue(obj, null);
                    if (prop != null)
                    {
                        log.Trace("{0}.{1}: {2}", trace, p.Name, prop);
                    }
                    else
                    {
                        log.Trace("{0}.{1}: {2}", trace, p.Name, "");
                    }
                }
            }
            catch (Exception ex)
            {
                // A null obj, or a getter that throws, ends the loop here and is logged as an
                // exception. Properties already written stay in the log.
                log.TraceException(ex);
            }
        }
    }
}
