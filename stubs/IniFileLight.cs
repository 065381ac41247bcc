// Stand-in for the outside classic INI reader that IniFile.OpenClassic calls; no registry serves
// that library. It reads the stream line by line into its own sections and keys, which is the
// baseline that the program times the automata against.

#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;

#endregion

namespace FSA {
    /// <summary>
    /// Reads INI text line by line: a "[name]" line opens a section and a "key=value" line goes
    /// into the current section.
    /// </summary>
    public class IniFileLight {
        private readonly Dictionary<String, Dictionary<String, String>> sections =
            new Dictionary<String, Dictionary<String, String>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileLight"/> class and reads the stream.
        /// </summary>
        /// <param name="stream">The INI text.</param>
        public IniFileLight(Stream stream) {
            var reader = new StreamReader(stream);
            var section = new Dictionary<String, String>();
            sections[""] = section;
            String line;
            while ((line = reader.ReadLine()) != null) {
                if (line.StartsWith("[") && line.EndsWith("]")) {
                    var name = line.Substring(1, line.Length - 2);
                    if (!sections.TryGetValue(name, out section)) {
                        section = new Dictionary<String, String>();
                        sections.Add(name, section);
                    }
                } else {
                    var separator = line.IndexOf('=');
                    if (separator > 0)
                        section[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }
    }
}
