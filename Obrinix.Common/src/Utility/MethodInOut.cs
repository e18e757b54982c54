/*
 * Writes a pair of log lines, IN and OUT, around a block of work. The constructor formats the
 * scope name once and logs IN. Info and Error write indented lines tagged with that name. Result
 * stores text that Dispose adds to the single OUT line. Subclasses can change the OUT text by
 * overriding OutText, as PfCheckInOut does to add elapsed milliseconds.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// A logged scope: writes IN when created and OUT, with the result set by Result, when disposed.
    /// <code>using (var mio = new MethodInOut("[Class] Method({0})", arg)) { ... mio.Result(x); }</code>
    /// </summary>
    public abstract class MethodInOutBase : IDisposable
    {
        private static readonly ILogger logger = LoggerManager.Create(LoggerConfig.Com);

        private readonly string name;
        private string result;
        private bool disposed;

        protected MethodInOutBase(string format, object[] args)
        {
            this.name = Format(format, args);
            logger.Info("IN  " + this.name);
        }

        internal static string Format(string format, object[] args)
        {
            // With no arguments the format is returned as it is, so braces in a plain name are
            // never parsed as placeholders.
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // When placeholders don't match the arguments, for example "{1}" with one
                // argument, the text is followed by the arguments joined with commas, so the log
                // line is still written.
                return format + " " + string.Join(", ", args);
            }
        }

        public void Info(string format, params object[] args)
        {
            logger.Info("    " + this.name + " " + Format(format, args));
        }

        public void Error(System.Exception ex)
        {
            logger.Err("    " + this.name + " " + ex);
        }

        public void Error(System.Exception ex, string format, params object[] args)
        {
            logger.Err("    " + this.name + " " + Format(format, args) + " " + ex);
        }

        public void Result()
        {
            this.result = null;
        }

        public void Result(object result)
        {
            // Convert.ToString turns null into an empty string, so Result(null) gives " result="
            // with nothing after it.
            this.result = Convert.ToString(result);
        }

        protected virtual string OutText()
        {
            return this.result == null ? "" : " result=" + this.result;
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                // The flag is set before logging, so a second Dispose writes nothing and OUT
                // appears once.
                this.disposed = true;
                logger.Info("OUT " + this.name + this.OutText());
            }
        }
    }

    public class MethodInOut : MethodInOutBase
    {
        public MethodInOut(string format, params object[] args)
            : base(format, args)
        {
        }
    }

    public class MethodInOutEx : MethodInOutBase
    {
        public MethodInOutEx(string format, params object[] args)
            : base(format, args)
        {
        }
    }

    /// <summary>
    /// A logged scope that also writes how long it took.
    /// </summary>
    public class PfCheckInOut : MethodInOutBase
    {
        /// <summary>
        /// Field initializers run before the base constructor, so timing starts just before IN is
        /// written.
        /// </summary>
        private readonly Stopwatch watch = Stopwatch.StartNew();

        /// <summary>
        /// When no format is given, the name of the calling member becomes the scope name.
        /// </summary>
        public PfCheckInOut([CallerMemberName] string format = "", params object[] args)
            : base(format, args)
        {
        }

        protected override string OutText()
        {
            return base.OutText() + string.Format(" elapsed={0}ms", this.watch.ElapsedMilliseconds);
        }
    }
}
