/*
 * Writes debug messages both to the console and to a per-day log file. Each message gets a
 * timestamp, an optional thread name, and the caller's source file, method and line, read from the
 * stack trace. The static constructor picks a directory under the user profile, turns logging on
 * and builds the file name from the application name and today's date. Setting LogDirectory or
 * ApplicationName later rebuilds that path through SetLogFileName, which also creates the
 * directory. Out masks two fixed substrings and then, under a lock, appends the line to the file.
 * Any failure in Out turns logging off, and NetworkAdapter uses Out to report errors.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Security.Principal;
using System.Reflection;

namespace PELMEVEL.Healthcare.ELicense
{
    /// <summary>
    /// Creates a log file.
    /// 
    /// To enable logging please insert the following line in your code:
    /// 
    /// LogFile.DoMLogDebug = true;
    /// </summary>
    public class LogFile
    {
        /// <summary>
        /// Starts off, but the static constructor turns it on once a directory has been chosen.
        /// </summary>
        static private bool mLogDebug = false;
        static private string mAppName = "PELMEVEL eLicense Log";
        static private int mLogDeep = 1;
        /// <summary>
        /// The caller names last printed at the two outer stack levels. They start as "?" so that
        /// the first message always prints its header lines.
        /// </summary>
        static private string mStackString2 = "?";
        static private string mStackString3 = "?";

        /// <summary>
        /// Readonly, so only the static constructor can change it. It is set to true only when no
        /// user-profile directory could be built.
        /// </summary>
        static private readonly bool mShowThreadName = false;
        static private bool mShowDateAndTime = true;
        /// <summary>
        /// Static field initializers run before the constructor body, so this default exists before
        /// the constructor replaces it.
        /// </summary>
        static private string mLogDirectory = FormatDirPath(@"C:\Temp\SyriRioLog\Logs\");
        static private bool mShowMethod = true;
        static private string mLogFileName = null;
        /// <summary>
        /// Guards the shared caller names and the file, since Out may be called from several
        /// threads.
        /// </summary>
        static private readonly object mLogLock = new object();


        static LogFile()
        {
            try
            {
                mShowThreadName = false;
                String logDir;

                try
                {
                    // If building this path throws, the catch below falls back to a fixed temp
                    // directory.
                    logDir = Environment.GetEnvironmentVariable("USERPROFILE") + "\\" + @"Application Data\PELMEVEL Healthcare\SyriRio\Logs\";
                    DirectoryInfo di = new DirectoryInfo(logDir);
                }
                catch
                {
                    logDir = FormatDirPath(@"C:\Temp\SyriRio\Logs\");
                }

                if (String.IsNullOrEmpty(logDir))
                {
                    mShowThreadName = true;
                    logDir = FormatDirPath(System.IO.Path.GetTempPath()) + "\\SyriRio\\";
                }

                if (!String.IsNullOrEmpty(logDir))
                {
                    DirectoryInfo logDirInfo = new DirectoryInfo(logDir);

                    // The directory has to be set before SetLogFileName runs below, because that
                    // method joins mLogDirectory with the name. At this point mLogFileName is
                    // still null, so the setter does not build a name yet.
                    DoMLogDebug = true;
                    LogDirectory = logDir;
                }
                else
                {
                    DoMLogDebug = false;
                }

                // The date part reads the clock once, so all its pieces come from the same day.
                DateTime now = System.DateTime.Now;
                // DateToString pads each part to two digits, giving a yyyyMMdd stamp: month 3
                // becomes "03", and a four-digit year passes through unchanged.
                string timeStamp =  DateToString(now.Year) +
                                    DateToString(now.Month) +
                                    DateToString(now.Day);

                SetLogFileName(mAppName + " " + timeStamp + ".log");
            }
            catch
            {
                // Any failure during setup leaves logging off rather than letting the type
                // initializer throw.
                DoMLogDebug = false;
            }
        }

        /// <summary>
        /// Enables the Debug functionality
        /// </summary>
        static public bool DoMLogDebug
        {
            get
            {
                return mLogDebug;
            }
            set
            {
                mLogDebug = value;
            }
        }

        static public string ApplicationName
        {
            // Builds "value yyyyMMdd.log" inside the current log directory. mAppName itself is
            // left unchanged.
            set
            {
                DateTime now = System.DateTime.Now;
                string timeStamp = DateToString(now.Year) +
                                    DateToString(now.Month) +
                                    DateToString(now.Day);

                SetLogFileName(value + " " + timeStamp + ".log");
            }
        }


        public static int LogCallstackDeep
        {
            // Clamps the value to 1..3; for example, 0 becomes 1 and 5 becomes 3. Out adds one to
            // it to pick the stack frame of the logging caller.
            set
            {
                if (value >= 3)
                {
                    mLogDeep = 3;
                }
                else if (value <= 1)
                {
                    mLogDeep = 1;
                }
                else
                    mLogDeep = 2;
            }
        }

        /// <summary>
        /// Show the date and time in log file  
        /// </summary>
        public static bool ShowDateAndTime
        {
            // When on, each line is prefixed with "yyyyMMdd HHmmss: ".
            set
            {
                mShowDateAndTime = value;
            }
        }




        static public string LogDirectory
        {
            get
            {
                return FormatDirPath(mLogDirectory);
            }
            set
            {
                // Keeps only the bare file name of the current log and re-roots it in the new
                // directory, so later writes go there.
                mLogDirectory = FormatDirPath(value);

                if (!String.IsNullOrEmpty(mLogFileName))
                {
                    SetLogFileName((new FileInfo(mLogFileName)).Name);
                }
            }
        }

        public static string LogFileName
        {
            get
            {
                return mLogFileName;
            }
        }


	    public static bool ShowMethod
        {
            get
            {
                return mShowMethod;
            }
            set
            {
                mShowMethod = value;
            }
        }

        /// <summary>
        /// Write an information into the log file
        /// </summary>
        /// <param name="logMessage">info</param>
        /// <returns></returns>
        static public string Out(string logMessage)
        {
            // Masking happens before the logging check, so the returned text is masked even when
            // logging is off.
            logMessage = logMessage.Replace("<REDACTED_SECRET_1>", "*****");
            logMessage = logMessage.Replace("<REDACTED_SECRET_2>", "*****");
            string outPut = logMessage;

            if (!mLogDebug)
            {
                // With logging off, the text comes back without the trailing newline that the
                // logging path adds.
                return outPut;
            }


            // One message at a time: threads share the header state and the file.
            lock (mLogLock)
            try
            {
                // The lock covers the whole try/catch, so header state and file access are
                // serialized.
                string threadName = Thread.CurrentThread.Name;

                if (!mShowThreadName)
                {
                    threadName = "";
                }
                else
                {
                    if (threadName == null || threadName.Equals(""))
                    {
                        threadName = "";
                    }
                    else
                    {
                        threadName = "[" + threadName + "] ";
                    }
                }

                string timeSignalString = "";
                if (mShowDateAndTime)
                {
                    // The clock is read once, so date and time come from the same moment.
                    DateTime now = System.DateTime.Now;
                    string timeString = DateToString(now.Hour) +
                                               DateToString(now.Minute) +
                                               DateToString(now.Second);
                    timeSignalString = DateToString(now.Year) +
                                               DateToString(now.Month) +
                                               DateToString(now.Day) + " " + timeString + ": ";
                }

                string returnCallingString = "";
                string callingString = "";

                // GetTheMethodName builds its own stack trace: frame 0 is itself, 1 is Out, and 2
                // is the caller of Out. With depth 1 this is 2, so only the direct caller is
                // shown. With depth 3 it is 4, so the caller's caller's caller gets an "IS CALLING
                // -->" line first.
                int stackDeep = mLogDeep + 1;
                int maxMethods = 4;
                string tabs = "";

                if (stackDeep == maxMethods)
                {
                    string theMethodName3 = GetTheMethodName(stackDeep);
                    // A header is written only when the caller at this level changes from the last
                    // message, so repeated calls from one place print it once.
                    if (!mStackString3.Equals(theMethodName3) && !theMethodName3.Equals(""))
                    {
                        returnCallingString = timeSignalString + tabs + threadName + theMethodName3 + " IS CALLING --> \n";
                        mStackString3 = theMethodName3;
                    }
                    // Steps down one frame so the next block handles the next inner level.
                    stackDeep--;
                }

                if (stackDeep == maxMethods - 1)
                {
                    string theMethodName2 = GetTheMethodName(stackDeep);

                    if (!mStackString2.Equals(theMethodName2) && !theMethodName2.Equals(""))
                    {
                        callingString = timeSignalString + tabs + threadName + theMethodName2 + " IS CALLING\n";
                        mStackString2 = theMethodName2;
                    }
                    stackDeep--;
                }
                StreamWriter l_sw;
                string theMethodName = returnCallingString + callingString + timeSignalString + tabs + threadName + GetTheMethodName(stackDeep) + ": " + logMessage;

                Console.WriteLine(theMethodName);


                // FileMode.Append creates the file if it is missing. The file is opened and closed
                // for every message, so nothing stays held between calls.
                l_sw = new StreamWriter(new FileStream(LogFileName, FileMode.Append, FileAccess.Write));
                l_sw.WriteLine(theMethodName);
                l_sw.Close();
            }
            catch
            {
                // Any error, such as an unset file name or an unwritable directory, switches
                // logging off until DoMLogDebug is set again. The masked text is still returned.
                DoMLogDebug = false;
            }

            return (outPut + "\n");
        }

        static private string FormatDirPath(string thePath)
        {
            // An empty path logs a warning through Out and returns "".
            if (thePath.Equals(""))
            {
                Out("WARNING: Could not resolve path: " + thePath);
                return "";
            }

            // FullName resolves relative paths against the current directory. One trailing
            // separator is then dropped, so @"C:\Temp\Logs\" becomes @"C:\Temp\Logs".
            var di = new DirectoryInfo(thePath);
            string fullPath = di.FullName;

            if (fullPath.EndsWith(@"\") || fullPath.EndsWith(@"/"))
            {
                return fullPath.Substring(0, fullPath.Length - 1);
            }
            else
            {
                return fullPath;
            }
        }

        static private string GetTheMethodName(int stackDeep)
        {

            // With methods hidden this returns "", and Out then skips both header lines because it
            // checks for an empty name.
            if (!mShowMethod)
            {
                return String.Empty;
            }

            StackTrace stackTrace = new StackTrace(true);
            string callingFile;
            try
            {
                // If the frame cannot be read, the catch labels the caller as an assembly. A null
                // file name, meaning no symbol info, gets the same treatment just below.
                callingFile = stackTrace.GetFrame(stackDeep).GetFileName();
            }
            catch
            {
                callingFile = "GACAssembly";
            }

            if (callingFile == null)
            {
                callingFile = "GacAssembly";
            }

            string finalString;

            //
            // Class
            //
            try
            {
                // Uppercases the first letter of the file name and keeps the rest up to the
                // extension; for example, @"C:\src\logFile.cs" becomes "LogFile". A value without
                // a backslash or dot, such as "GacAssembly", is left as it is, because posEnd is
                // -1.
                int posStart = callingFile.LastIndexOf(@"\") + 2;
                int posLog = callingFile.LastIndexOf(@"\") + 1;
                int posEnd = callingFile.LastIndexOf(".");
                string forceToUpper = callingFile.Substring(posLog, 1).ToUpper();

                if (posEnd > 0)
                {
                    callingFile = forceToUpper + callingFile.Substring(posStart, posEnd - posStart);
                }
            }
            catch
            {
            }

            //
            // Method
            //
            try
            {
                string method = stackTrace.GetFrame(stackDeep).GetMethod().Name;

                if (method.Equals(".ctor"))
                {
                    method = "Constructor";
                }

                // Produces "Class.Method(line)", for example "Form1.Constructor(42)". The line is
                // 0 when no symbol information is available.
                finalString = callingFile + "." + method + "(" + stackTrace.GetFrame(stackDeep).GetFileLineNumber() + ")";
            }
            catch
            {
                finalString = "";
            }

            return finalString;
        }

        /// <summary>
        /// convert an integer value into a 2 digit numerical value. Missing digits will be added as leading zeros
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        static private string DateToString(int t)
        {
            // Pads only single-digit values: 7 becomes "07", while 12 stays "12".
            if (t < 10)
                return "0" + t;
            else
                return t.ToString();
        }

        public static void SetLogFileName(string fileName)
        {
            try
            {
                // If the directory cannot be created, the failure only goes to the console. The
                // name is still set, and the first write in Out then fails and turns logging off.
                if (!Directory.Exists(FormatDirPath(mLogDirectory)))
                {
                    Directory.CreateDirectory(FormatDirPath(mLogDirectory));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Could not create path: " + FormatDirPath(mLogDirectory) + " EXCEPTION: " + e);
            }

            // Joins with a backslash, relying on FormatDirPath having removed any trailing
            // separator.
            mLogFileName = FormatDirPath(mLogDirectory) + @"\" + fileName;
        }

    }
}
