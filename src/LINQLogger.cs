/*
 * Repeats the NTLog tracing helpers on a class derived from TextWriter and forwards to a named
 * log4net logger. Configure and the parameter, method and exception formatting behave as in NTLog.
 * The one difference is that TraceExceptionFunctionTime does not write to the Windows event log.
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


    /// <summary>
    /// Deriving from TextWriter lets an instance be assigned wherever a TextWriter is expected.
    /// </summary>
    public class LINQLogger : TextWriter
    {
        private string name;

        private Encoding _encoding;

        private ILog log = null;

        /// <summary>
        /// Instances that share a name share one log4net logger.
        /// </summary>
        public LINQLogger(string name)
        {
            this.name = name;
            this.log = LogManager.GetLogger(name);
        }

        /// <summary>
        /// Loads the same process-wide log4net configuration that NTLog.Configure loads. A null or
        /// empty path throws ArgumentException.
        /// </summary>
        public static void Configure(String path)
        {
            if (path != null && path != "")
                XmlConfigurator.Configure(new System.IO.FileInfo(path));
            else
                throw new ArgumentException("path ne contient pas une url valide", "path");

        }


        public override Encoding Encoding
        {
            get
            {
                // The encoding is created on first read and reused: UTF-16 little-endian with no
                // byte order mark.
                if (this._encoding == null)
                {
                    // we're OK with just emitting \n since our writer
                    // ignores the character completely
                    this._encoding = new UnicodeEncoding(false, false);
                }
                return this._encoding;
            }
        }

        /// <summary>
        /// Text written to the writer goes to the logger at Debug, without its line ends.
        /// </summary>
        public override void Write(string value)
        {
            value = value?.TrimEnd('\r', '\n');
            if (!string.IsNullOrEmpty(value))
                log.Debug(value);
        }

        public override void Write(char[] buffer, int index, int count)
        {
            Write(new string(buffer, index, count));
        }






        public void TraceMethod()
        {
            // 2 skips both TraceMethod overloads, so the caller of TraceMethod() is logged.
            TraceMethod(2);
        }

        public void TraceMethod(int index)
        {
            // Frame 0 is this method. The chosen frame is logged at Debug as Type.Method(ParamType
            // name,...).
            StackTrace trace = new StackTrace();
            StackFrame frame = trace.GetFrame(index);
            MethodBase method = frame.GetMethod();
            string line = FormatMethod(method);
            log.Debug(line);
        }

        /// <summary>
        /// Uses the same formats as NTLog.TraceParameter: null, a quoted string, a DateTime with
        /// 24-hour HH, space-separated items in braces, or plain ToString.
        /// </summary>
        public void TraceParameter(string name, object value)
        {
            if (value == null)
            {
                string line = name + " = null";
                this.Debug(line);
            }
            else if (value is string)
            {
                // The string test must stay ahead of the IEnumerable one, because strings are
                // enumerable.
                string line = value.GetType().ToString();
                line = name + " : " + line + " = \"" + ((value == null) ? null : value.ToString()) + "\" ";
                this.Debug(line);
            }
            else if (value is DateTime)
            {
                string line = value.GetType().ToString();
                line = name + " : " + line + " = " + ((DateTime)value).ToString("dd/MM/yyyy HH:mm:ss.ffff");
                this.Debug(line);
            }
            else if (value is IEnumerable)
            {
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
        /// Writes an Error-level marker first, then a Fatal entry with the whole exception chain.
        /// </summary>
        public void TraceException(Exception exception)
        {
            this.Error("!!!!!! EXCEPTION LEVEE!!!!!!");
            string line = "\r\n\r\n" + GetExceptionMessage(exception);
            log.Fatal(line);
        }


        /// <summary>
        /// Adds the method name and DateTime.Now in the current culture's format. Unlike NTLog,
        /// nothing goes to the event log.
        /// </summary>
        public void TraceExceptionFunctionTime(string strFunctionName, Exception ex)
        {
            this.Error("Exception levée dans la méthode : " + strFunctionName);
            log.Fatal("\r\n\r\n" + DateTime.Now.ToString() + " :   Erreur dans la méthode : " + strFunctionName + " : \r\n" +
                GetExceptionMessage(ex) + "\r\n\r\n");

            
        }

        /// <summary>
        /// A null format or a null args throws ArgumentNullException; otherwise the text is
        /// formatted with String.Format and logged at Debug.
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
            // Starts at 1 to leave out its own frame.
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
        /// There are no null checks here, and a bad format throws FormatException from
        /// String.Format.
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
            // Writes the outer exception first, then each inner one, each as type, source,
            // message, stack trace and a blank line.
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
        /// The file name is null and the line number is 0 when symbols are missing.
        /// </summary>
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
        /// Parameters are joined with commas and no spaces. Any reflection failure is swallowed and
        /// leaves the partial text in sb.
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
        /// Takes an NTLog rather than a LINQLogger, so the output goes to that logger. Each public
        /// property is logged as trace.Name: value.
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
                        log.Trace("{0}.{1}: {2}", trace, p.Name , "");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as a null obj or a throwing getter stop the loop and are logged
                // through the given NTLog.
                log.TraceException(ex);
            }
        }
    }


}
