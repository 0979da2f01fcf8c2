// Stand-in for Penmap's text history (Brimeto.Penmap.TextPrediction): one file per source under the settings folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brimeto.Penmap.TextPrediction
{
    public class TextPredictionRepository
    {
        private static readonly object fileLock = new object();
        private readonly string folder;

        public TextPredictionRepository(string settingsFolder)
        {
            folder = Path.Combine(settingsFolder, "TextPrediction");
        }

        /// <summary>
        /// Keeps each text once per key, the latest entry last.
        /// </summary>
        public Task AddTextToHistory(string sourceId, string key, string text)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(text))
                return Task.CompletedTask;

            string entry = Uri.EscapeDataString(key) + "\t" + Uri.EscapeDataString(text);
            lock (fileLock)
            {
                string file = HistoryFile(sourceId);
                Directory.CreateDirectory(folder);
                List<string> lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => l != entry).ToList() : new List<string>();
                lines.Add(entry);
                File.WriteAllLines(file, lines);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The texts saved under the key that start with the given text (any case), latest first.
        /// </summary>
        public Task<List<string>> GetPredictions(string sourceId, string key, string text, CancellationToken cancellation)
        {
            return Task.Run(() =>
            {
                string[] lines;
                lock (fileLock)
                {
                    string file = HistoryFile(sourceId);
                    lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
                }
                string prefix = Uri.EscapeDataString(key) + "\t";
                return lines.Reverse()
                    .Where(l => l.StartsWith(prefix, StringComparison.Ordinal))
                    .Select(l => Uri.UnescapeDataString(l.Substring(prefix.Length)))
                    .Where(t => t.StartsWith(text ?? string.Empty, StringComparison.CurrentCultureIgnoreCase))
                    .ToList();
            }, cancellation);
        }

        private string HistoryFile(string sourceId)
        {
            return Path.Combine(folder, sourceId + ".txt");
        }
    }
}
