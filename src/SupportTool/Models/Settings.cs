/*
 * Holds the run options that Main fills from the command line, with defaults of zipping on, 30
 * event-log days and "support.zip". It also holds two lists recording the files and directories a
 * run writes, so they can be removed after zipping.
 */
using System.Collections.Generic;

namespace SupportTool.Models
{
    class EventLogSource
    {
        public string Name { get; set; }

        public string Filename { get; set; }

        public string Query { get; set; }
    }

    /// <summary>
    /// Command Line Parameters
    /// </summary>
    public class Settings
    {
        public Settings()
        {
            filesCopied = new List<string>();
            directoryCreated = new List<string>();
        }

        public bool CreateZip { get; set; } = true;

        public bool RunHash { get; set; }

        public bool IsVirusCheck { get; set; }

        public int Eventlogdays { get; set; } = 30;
        public string ZipFilename { get; set; } = "support.zip";

        public bool CaptureDMP { get; set; }

        public bool IsVerbose { get; set; }

        public string SupportPath { get; set; }

        /// <summary>
        /// Main adds every output file it writes here, and CleanUp receives this list once the zip
        /// is built.
        /// </summary>
        public List<string> filesCopied { get; set; }

        public List<string> directoryCreated { get; set; }
    }
}
