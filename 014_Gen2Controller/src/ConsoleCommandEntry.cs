/*
 * Pairs one console command's text with a DateTime value.
 */
using System;

namespace Gen2Controller
{
    public class ConsoleCommandEntry
    {
        public string Content { get; set; }
        public DateTime DateTime { get; set; }
    }
}
