/*
 * Opens INI text from memory streams in each parse mode and compares what Save writes back, so a
 * mode is judged only by the lines it leaves. The comparisons drop empty lines, which hides any
 * blank lines between sections. Opening twice into one IniFile checks that each Open starts
 * outside any section and merges into the sections already held.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using FSA;
using Xunit;

#endregion

namespace FSA.Tests {
    /// <summary>
    /// Tests of IniFile in memory and of its parse modes.
    /// </summary>
    public class IniFileTests {
        private const String Text = "[Main]\nname=Ann Lee\nage = 42\n[Other]\nk=v\n";
        /// <summary>
        /// Adds a key before the first header and CRLF line breaks.
        /// </summary>
        private const String TextWithTopKey = "top=1\r\n[Main]\r\nname=Ann Lee\r\n[Other]\r\nk=v\r\n";
        /// <summary>A line with no '=', a key with no value, and no final line break.</summary>
        private const String TextWithLooseLines = "; note\n[Main]\nempty=\nname=Ann\nlast=v";

        private static String[] SavedLines(IniFile ini) {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            ini.Save(writer);
            // StreamWriter buffers, so the data reach the stream only after Flush.
            writer.Flush();
            // The text is split on Environment.NewLine with empty entries dropped, so blank lines
            // never count in the comparisons.
            return Encoding.UTF8.GetString(stream.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static void Open(IniFile ini, String text, IniFile.ParseModes mode) {
            ini.Open(new MemoryStream(Encoding.ASCII.GetBytes(text)), mode);
        }

        private static String[] Parse(String text, IniFile.ParseModes mode) {
            var ini = new IniFile();
            Open(ini, text, mode);
            return SavedLines(ini);
        }

        [Fact]
        public void IniFileKeepsKeysInMemoryAndSavesThem() {
            var ini = new IniFile();
            ini["Section"]["Key"] = "v";
            // A missing key reads as an empty string rather than throwing.
            Assert.Equal("", ini["Section"]["Missing"]);
            Assert.Equal(new[] { "[Section]", "Key=v" }, SavedLines(ini));
        }

        [Fact]
        public void OpenReadsSectionsAndKeysAsWritten() {
            var ini = new IniFile();
            ini.Open(new MemoryStream(Encoding.ASCII.GetBytes(Text)));
            // Spaces around '=' come back exactly as written.
            Assert.Equal(new[] { "[Main]", "name=Ann Lee", "age = 42", "[Other]", "k=v" }, SavedLines(ini));
            // The key before any header is saved first, without a header.
            Assert.Equal(new[] { "top=1", "[Main]", "name=Ann Lee", "[Other]", "k=v" }, Parse(TextWithTopKey, IniFile.ParseModes.MooreAutomaton));
            // The comment line and the key without a value are absent from the saved lines, and
            // the last key is kept though no line break ends it.
            Assert.Equal(new[] { "[Main]", "name=Ann", "last=v" }, Parse(TextWithLooseLines, IniFile.ParseModes.MooreAutomaton));
        }

        [Theory]
        [InlineData(IniFile.ParseModes.ParsingAutomaton)]
        [InlineData(IniFile.ParseModes.MealyAutomaton)]
        [InlineData(IniFile.ParseModes.FastMoore)]
        [InlineData(IniFile.ParseModes.FastMealy)]
        [InlineData(IniFile.ParseModes.AsyncMooreAutomaton)]
        public void ParseModeGivesTheSectionsOfTheMooreMode(IniFile.ParseModes mode) {
            // Every mode must match the Moore mode on all three texts, loose lines included.
            Assert.Equal(Parse(Text, IniFile.ParseModes.MooreAutomaton), Parse(Text, mode));
            Assert.Equal(Parse(TextWithTopKey, IniFile.ParseModes.MooreAutomaton), Parse(TextWithTopKey, mode));
            Assert.Equal(Parse(TextWithLooseLines, IniFile.ParseModes.MooreAutomaton), Parse(TextWithLooseLines, mode));
        }

        [Theory]
        [InlineData(IniFile.ParseModes.ParsingAutomaton)]
        [InlineData(IniFile.ParseModes.MooreAutomaton)]
        [InlineData(IniFile.ParseModes.MealyAutomaton)]
        [InlineData(IniFile.ParseModes.FastMoore)]
        [InlineData(IniFile.ParseModes.FastMealy)]
        [InlineData(IniFile.ParseModes.AsyncMooreAutomaton)]
        public void SecondOpenMergesKeysBeforeAnyHeader(IniFile.ParseModes mode) {
            var ini = new IniFile();
            Open(ini, "a=1\n[S]\nb=2\n", mode);
            Open(ini, "c=3\n[S]\nd=4\n", mode);
            // The second text's first key joins the keys outside any section instead of section S,
            // and both texts' S keys are merged.
            Assert.Equal(new[] { "a=1", "c=3", "[S]", "b=2", "d=4" }, SavedLines(ini));
        }

        [Fact]
        public void AsyncOpenStartsFromTheFirstState() {
            // The async open is repeated twenty times, so a run that does not start from the first
            // state has many chances to show.
            for (Int32 attempt = 0; attempt < 20; attempt++) {
                var ini = new IniFile();
                Open(ini, "[A]\nk=v", IniFile.ParseModes.MooreAutomaton);
                // The first text ends inside [A] with no final line break; x=1 must still land
                // outside any section.
                Open(ini, "x=1\n[B]\ny=2\n", IniFile.ParseModes.AsyncMooreAutomaton);
                Assert.Equal(new[] { "[A]", "k=v", "x=1", "[B]", "y=2" }, SavedLines(ini));
            }
            // A character beyond the table throws as in the Moore mode.
            Assert.Throws<IndexOutOfRangeException>(() => new IniFile().Open(new MemoryStream(Encoding.UTF8.GetBytes("k=\u00e9\n")), IniFile.ParseModes.AsyncMooreAutomaton));
        }

        [Fact]
        public void ClassicParsingLeavesTheSectionsAsTheyWere() {
            var ini = new IniFile();
            ini["Kept"]["x"] = "1";
            var stream = new MemoryStream(Encoding.ASCII.GetBytes(Text));
            // ClassicParsing reads the stream to its end.
            ini.Open(stream, IniFile.ParseModes.ClassicParsing);
            Assert.Equal(stream.Length, stream.Position);
            // Only the key set before the open is saved.
            Assert.Equal(new[] { "[Kept]", "x=1" }, SavedLines(ini));
        }
    }
}
