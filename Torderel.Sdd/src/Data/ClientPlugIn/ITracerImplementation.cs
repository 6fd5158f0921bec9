/*
 * Declares a tracing contract with twelve methods: four severities (Error, Warning, Information,
 * Verbose), each taking a category string and offered in three forms, namely a format with
 * parameters, an exception with a format, or an exception alone.
 */
using System;

namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// Schnittstelle, die es ermöglicht, fachliche Trace-Nachrichten auszugeben.
    /// </summary>
    public interface ITracerImplementation
    {
        #region infos

        void Error(string category, string format, params object[] parameters);

        void Warning(string category, string format, params object[] parameters);

        void Information(string category, string format, params object[] parameters);

        void Verbose(string category, string format, params object[] parameters);

        /// <summary>
        /// These overloads keep the category, format and parameters arguments of the plain ones and
        /// add the exception right after the category.
        /// </summary>
        void Error(string category, Exception exception, string format, params object[] parameters);

        void Warning(string category, Exception exception, string format, params object[] parameters);

        void Information(string category, Exception exception, string format, params object[] parameters);

        void Verbose(string category, Exception exception, string format, params object[] parameters);

        /// <summary>
        /// The exception-only overloads take no message text.
        /// </summary>
        void Error(string category, Exception exception);

        void Warning(string category, Exception exception);

        void Information(string category, Exception exception);

        void Verbose(string category, Exception exception);

        #endregion
    }
}
