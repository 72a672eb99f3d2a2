/*
 * The program's log: each message is one line appended to Landarex.log in a Landarex folder under
 * the user's local application data.
 */
using System;
using System.IO;

namespace Landarex
{
    public enum MessageType
    {
        Info,
        Error,
    }

    public static class EventLog
    {
        static string file => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Landarex", "Landarex.log");
        static readonly object sync = new object();

        /// <summary>
        /// Appends time, type, message and context, separated by tabs. A DbNode context is written
        /// by its name; line breaks in the context, e.g. an exception's stack, become spaces.
        /// </summary>
        public static void Message(string message, MessageType type, object context = null)
        {
            string where = context is DbNode node ? node.Name : context?.ToString();
            string line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), type, message, where?.Replace("\r", "").Replace('\n', ' '));
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, line + Environment.NewLine);
            }
        }
    }
}
