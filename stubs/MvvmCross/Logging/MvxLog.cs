// Stands in for MvvmCross.Logging: the log provider, logs and the level-named helpers (warnings and errors go to standard error).
using System;

namespace MvvmCross.Logging
{
    public enum MvxLogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    public interface IMvxLog
    {
        bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(Type type);
        IMvxLog GetLogFor<T>();
        IMvxLog GetLogFor(string name);
    }

    public class MvxLogProvider : IMvxLogProvider
    {
        public static MvxLogLevel MinimumLevel { get; set; } = MvxLogLevel.Warn;

        public IMvxLog GetLogFor(Type type) => new NamedLog(type?.Name);
        public IMvxLog GetLogFor<T>() => GetLogFor(typeof(T));
        public IMvxLog GetLogFor(string name) => new NamedLog(name);

        sealed class NamedLog : IMvxLog
        {
            readonly string _name;
            public NamedLog(string name) { _name = name; }

            public bool Log(MvxLogLevel logLevel, Func<string> messageFunc, Exception exception = null, params object[] formatParameters)
            {
                if (logLevel < MinimumLevel || messageFunc == null)
                    return logLevel >= MinimumLevel;
                var message = messageFunc();
                if (formatParameters?.Length > 0)
                    try { message = string.Format(message, formatParameters); } catch (FormatException) { }
                Console.Error.WriteLine($"[{logLevel}] {_name}: {message} {exception}");
                return true;
            }
        }
    }

    public static class MvxLogExtensions
    {
        public static void Trace(this IMvxLog log, string message, params object[] args) => log?.Log(MvxLogLevel.Trace, () => message, null, args);
        public static void Debug(this IMvxLog log, string message, params object[] args) => log?.Log(MvxLogLevel.Debug, () => message, null, args);
        public static void Info(this IMvxLog log, string message, params object[] args) => log?.Log(MvxLogLevel.Info, () => message, null, args);
        public static void Warn(this IMvxLog log, string message, params object[] args) => log?.Log(MvxLogLevel.Warn, () => message, null, args);
        public static void Error(this IMvxLog log, string message, params object[] args) => log?.Log(MvxLogLevel.Error, () => message, null, args);
        public static void Error(this IMvxLog log, Exception exception, string message, params object[] args) => log?.Log(MvxLogLevel.Error, () => message, exception, args);
        public static void ErrorException(this IMvxLog log, string message, Exception exception, params object[] args) => log?.Log(MvxLogLevel.Error, () => message, exception, args);
    }
}
