// Stands in for Android (Mono.Android / AndroidX / Material): Java.Lang char sequences, strings, boxes, runnables and exceptions; Java.IO.File.
using System;
using System.Text.RegularExpressions;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence : IJavaObject
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string value) { _value = value ?? ""; }
        public char CharAt(int index) => _value[index];
        public int Length() => _value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(_value.Substring(start, end - start));
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s ? s._value == _value : obj is string t && t == _value;
        public override int GetHashCode() => _value.GetHashCode();
        public static implicit operator String(string value) => value == null ? null : new String(value);
        public static explicit operator string(String value) => value?._value;

        /// <summary>Java's String.format for the %s / %d / %1$s forms resource strings use.</summary>
        public static string Format(string format, params object[] args)
        {
            var next = 0;
            // Only the f conversion honours a precision; width, flags and the x, X and c
            // conversions fall back to the argument's ToString, and a missing argument prints
            // null, whereas Java's String.format pads, prints hex and throws
            // MissingFormatArgumentException.
            return Regex.Replace(format ?? "", @"%(?:(\d+)\$)?([-#+ 0,(]*\d*(?:\.\d+)?)([sdfxXc%n])", m =>
            {
                if (m.Groups[3].Value == "%") return "%";
                if (m.Groups[3].Value == "n") return "\n";
                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var arg = args != null && index < args.Length ? args[index] : null;
                var precision = Regex.Match(m.Groups[2].Value, @"\.(\d+)");
                return m.Groups[3].Value == "f" && precision.Success && arg is IConvertible c
                    ? Convert.ToDouble(c).ToString("F" + precision.Groups[1].Value)
                    : arg?.ToString() ?? "null";
            });
        }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action _action;
        public Runnable(Action action) { _action = action; }
        public void Run() => _action();
    }

    public class Thread : Object
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }

    public sealed class Integer : Object
    {
        public Integer(int value) { Value = value; }
        public int Value { get; }
        public int IntValue() => Value;
        public static Integer ValueOf(int value) => new Integer(value);
        public override string ToString() => Value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.Value == Value;
        public override int GetHashCode() => Value;
    }

    public sealed class Double : Object
    {
        public Double(double value) { Value = value; }
        public double Value { get; }
        public double DoubleValue() => Value;
        /// <summary>
        /// Whole values print without a fraction here (1.0 gives 1), unlike Java's Double.toString,
        /// which gives 1.0.
        /// </summary>
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Double d && d.Value.Equals(Value);
        public override int GetHashCode() => Value.GetHashCode();
    }

    public sealed class Float : Object
    {
        public Float(float value) { Value = value; }
        public float Value { get; }
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Long : Object
    {
        public Long(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString();
    }

    public sealed class Boolean : Object
    {
        public Boolean(bool value) { Value = value; }
        public bool Value { get; }
        public override string ToString() => Value ? "true" : "false";
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File dir, string name) { Path = System.IO.Path.Combine(dir.Path, name); }
        public string Path { get; }
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        /// <summary>
        /// Returns true even when the directory already existed, where Java's mkdirs returns false.
        /// </summary>
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(Path); return true; }
        /// <summary>
        /// Returns true even when nothing was deleted and never removes a directory, unlike Java's
        /// delete.
        /// </summary>
        public bool Delete() { if (System.IO.File.Exists(Path)) System.IO.File.Delete(Path); return true; }
        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            // A missing directory is created here, where Java's createTempFile throws IOException.
            System.IO.Directory.CreateDirectory(directory.Path);
            var f = System.IO.Path.Combine(directory.Path, prefix + Guid.NewGuid().ToString("N") + suffix);
            System.IO.File.WriteAllBytes(f, new byte[0]);
            return new File(f);
        }
        public override string ToString() => Path;
    }
}
