/*
 * Parses INI text into named sections of key/value strings and writes them back out. Every parse
 * mode except ClassicParsing runs a character automaton, and its output for each character marks
 * that character as outside any field, or as part of a section name, a key or a value. A run of
 * characters with one output is collected in a buffer and committed when the output falls back to
 * NOTHING. A committed name selects the current section, a key is remembered, and a value is
 * stored under that key. Sections are created on demand by the indexer, kept in one dictionary,
 * and written back out by Save.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace FSA
{
    public class IniFile
    {
        /// <summary>
        /// Output codes the automata report for each character. NOTHING and SECTION_NAME also
        /// appear as transition targets in the tables below, where they stand for state entries 0
        /// and 1.
        /// </summary>
        private const int NOTHING = 0;
        private const int SECTION_NAME = 1;
        private const int KEY = 2;
        private const int VALUE = 3;

        /// <summary>
        /// States are indexed by position, and entries 3 and 5 are null with no transition naming
        /// them. From 0, '[' leads to 1, whitespace stays, and any other character starts a key in
        /// 6. State 1 skips whitespace before the name, 2 collects the name until ']', and 4 skips
        /// to the end of the line. State 6 collects the key until '=' (to 7) or a line end (back to
        /// 0). State 7 moves to 8 on the next character, and 8 collects the value until a line end.
        /// </summary>
        private readonly ParsingAutomaton parsingAutomaton = new ParsingAutomaton(
        new ParsingState[]
        {
            new ParsingState(){EmptyTransition = 6, SpecificCharacters = {{'[', SECTION_NAME}}, Expressions = {{"\\s", NOTHING}}, Output = NOTHING},
            new ParsingState(){EmptyTransition = 2, Expressions = {{"\\s", SECTION_NAME}}, Output = NOTHING},
            new ParsingState(){EmptyTransition = 2, SpecificCharacters = {{']', 4}}, Output = SECTION_NAME},
            null,
            new ParsingState(){EmptyTransition = 4, Expressions = {{"\\n", NOTHING}}, Output = NOTHING},
            null,
            new ParsingState(){EmptyTransition = 6, SpecificCharacters = {{'=', 7}, {'\n', NOTHING}, {'\r', NOTHING}, {'\0', NOTHING}}, Output = KEY},
            new ParsingState(){EmptyTransition = 8, SpecificCharacters = {{'\n', NOTHING}, {'\r', NOTHING}, {'\0', NOTHING}}, Output = NOTHING},
            new ParsingState(){EmptyTransition = 8, SpecificCharacters = {{'\n', NOTHING}, {'\r', NOTHING}, {'\0', NOTHING}}, Output = VALUE},
        }
    );

        /// <summary>
        /// Holds the same nine states as parsingAutomaton, with each state's transitions expanded
        /// into a lookup table. The two must be kept in step for the modes to parse alike.
        /// </summary>
        private readonly MooreAutomaton mooreAutomaton = new MooreAutomaton(new MooreState[]
        {
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                    EmptyTransition = 6,
                                    SpecificCharacters = {{'[', SECTION_NAME}},
                                    Expressions = {{"\\s", NOTHING}}
                                 }.GenerateTable(),
                    Output = NOTHING
             },
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                    EmptyTransition = 2,
                                    Expressions = {{"\\s", SECTION_NAME}},
                                 }.GenerateTable(),
                    Output = NOTHING
             },
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                    EmptyTransition = 2,
                                    SpecificCharacters = {{']', 4}},
                                 }.GenerateTable(),
                    Output = SECTION_NAME
             },
            null,
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                   EmptyTransition = 4,
                                   Expressions = {{"\\n", NOTHING}},
                                 }.GenerateTable(),
                    Output = NOTHING
             },
            null,
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                   EmptyTransition = 6,
                                   SpecificCharacters = {{'=', 7}, {'\n', NOTHING}, {'\r', NOTHING}, {'\0', NOTHING}},
                                 }.GenerateTable(),
                    Output = KEY
             },
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                    EmptyTransition = 8,
                                    SpecificCharacters = {{'\n', NOTHING}, {'\r', NOTHING}, {'\0', NOTHING}},
                                 }.GenerateTable(),
                    Output = NOTHING
             },
            new MooreState
             {
                    Table = new AsciiTableGenerator<int>
                                 {
                                    EmptyTransition = 8,
                                    SpecificCharacters = {{'\n', NOTHING}, {'\r', NOTHING}, {'\0', NOTHING}},
                                 }.GenerateTable(),
                    Output = VALUE
             },
        }
    );
        /// <summary>
        /// ClassicParsing, AsyncMooreAutomaton, FastMoore and FastMealy each get their own method.
        /// The other three modes share the loop in Open.
        /// </summary>
        public enum ParseModes
        {
            ParsingAutomaton,
            MooreAutomaton,
            AsyncMooreAutomaton,
            ClassicParsing,
            FastMoore,
            FastMealy,
            MealyAutomaton,
        }

        /// <summary>
        /// Holds the keys of one section. Reading a missing key gives an empty string, and
        /// assigning adds the key or replaces its value.
        /// </summary>
        public class Section
        {
            /// <summary>
            /// Internal so that Save can enumerate the entries directly.
            /// </summary>
            internal Dictionary<string, string> keys = new Dictionary<string, string>();

            public string this[string key]
            {
                get
                {
                    if(keys.ContainsKey(key))
                        return keys[key];
                    else
                        return "";
                }
                set
                {
                    if (keys.ContainsKey(key))
                        keys[key] = value;
                    else
                        keys.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Maps each section name to its section. The empty name holds entries that come before any
        /// header.
        /// </summary>
        private Dictionary<string, Section> sections = new Dictionary<string, Section>();
        private readonly MealyAutomaton mealyAutomaton;

        public IniFile()
        {
            // Field initializers run before the constructor body, so mooreAutomaton already exists
            // here, and the Mealy form is derived from its tables.
            mealyAutomaton = mooreAutomaton.ToMealy();
        }

        public void Open(Stream stream)
        {
            Open(stream, ParseModes.MooreAutomaton);
        }

        public void Open(Stream stream, ParseModes parseMode)
        {
            if(parseMode == ParseModes.AsyncMooreAutomaton)
            {
                OpenAsync(stream);
                return;
            }
            if(parseMode == ParseModes.ClassicParsing)
            {
                OpenClassic(stream);
                return;
            }
            if(parseMode == ParseModes.FastMoore || parseMode == ParseModes.FastMealy)
            {
                OpenFastRun(stream, parseMode);
                return;
            }
            // Starting at NOTHING makes the first field character open a fresh buffer.
            var oldOutput = NOTHING;
            // The automata are fields reused across calls, so each Open restarts them instead of
            // continuing from the last input's state.
            parsingAutomaton.Reset();
            mooreAutomaton.Reset();
            mealyAutomaton.Reset();
            var buffer = new StringBuilder();
            var reader = new StreamReader(stream);
            Section currSection = null;
            string key = "";
            int cStatus;
            // Read returns -1 at the end of input. The > 0 test also stops the loop at a NUL
            // character.
            while((cStatus = reader.Read())>0)
            {
                int output;
                // After the early returns only three modes remain, so the final else handles
                // MealyAutomaton.
                if(parseMode == ParseModes.ParsingAutomaton)
                    output = parsingAutomaton.Send((char)cStatus);
                else if(parseMode == ParseModes.MooreAutomaton)
                    output = mooreAutomaton.Send(cStatus);
                else
                    output = mealyAutomaton.Send(cStatus);
                // Entering a non-NOTHING output restarts the buffer, and falling back to NOTHING
                // commits it. For "[s]\nk=v\n" the name "s" is committed at ']', the key "k" at
                // '=', and "v" at the line break, which gives this["s"]["k"] = "v". A change
                // straight from one non-NOTHING output to another only restarts the buffer.
                if(output != oldOutput)
                {
                    if(output == NOTHING)
                    {
                        switch(oldOutput)
                        {
                            case SECTION_NAME:
                                // The indexer creates the section if it is missing, and a repeated
                                // header reuses the existing one.
                                currSection = this[buffer.ToString()];
                                break;
                            case KEY:
                                key = buffer.ToString();
                                break;
                            case VALUE:
                                // A value seen before any key is dropped.
                                if (key == "") break;
                                if(currSection == null)
                                {
                                    // Entries before any header go into the unnamed section.
                                    currSection = this[""];
                                }
                                currSection[key] = buffer.ToString();
                                break;
                        }
                    }
                    else
                        buffer = new StringBuilder();
                    oldOutput = output;
                }
                // The character that ends a field is appended after the commit, so it never
                // appears in committed text. The buffer holding it is discarded when the next
                // field starts.
                buffer.Append((char)cStatus);
            }
            // The input may end inside a value, with no line break to end it.
            if (oldOutput == VALUE && key != "")
                (currSection ?? this[""])[key] = buffer.ToString();
        }

        private void OpenClassic(Stream stream)
        {
            new IniFileLight(stream);
        }

        /// <summary>
        /// Follows the same field logic as Open, but the whole input goes through FastRun in one
        /// call. Field text is copied through a pointer into one preallocated char array instead of
        /// a StringBuilder.
        /// </summary>
        private unsafe void OpenFastRun(Stream stream, ParseModes mode)
        {
            var reader = new StreamReader(stream);
            string data = reader.ReadToEnd();
            var charArray = data.ToCharArray();
            // FastRun takes character codes as ints.
            var intArray = Array.ConvertAll<char, int>(charArray, c=>c);
            int[] output;
            if (mode == ParseModes.FastMealy)
            {
                mealyAutomaton.Reset();
                output = mealyAutomaton.FastRun(intArray);
            }
            else
            {
                mooreAutomaton.Reset();
                output = mooreAutomaton.FastRun(intArray);
            }
            // bp advances at most one slot per output entry and returns to the start at each new
            // field, so it stays inside this array.
            char[] buffer = new char[output.Length + 1];
            Section currSection = null;
            string key = "";
            int oldOutput = NOTHING;

            // Pinning keeps both arrays in place while raw pointers into them are used.
            fixed (int* outputPtr = output)
            fixed (char* bufferPtr = buffer)
            {
                int* op = outputPtr;
                char* bp = bufferPtr;
                int i;
                int len = output.Length;
                // charArray[i] is read for every output entry, so the output must not be longer
                // than the input.
                for(i=0;i<len;i++)
                {
                    if(*op!=oldOutput)
                    {
                        if (*op == NOTHING)
                        {
                            *bp = '\0';
                            switch(oldOutput)
                            {
                                case SECTION_NAME:
                                    currSection = this[new string(bufferPtr, 0, (int)(bp-bufferPtr))];
                                    break;
                                case KEY:
                                    key = new string(bufferPtr, 0, (int)(bp-bufferPtr));
                                    break;
                                case VALUE:
                                    if (key == "") break;
                                    if(currSection == null)
                                    {
                                        currSection = this[""];
                                    }
                                    currSection[key] = new string(bufferPtr, 0, (int)(bp-bufferPtr));
                                    break;
                                    
                            }
                        }
                        else
                            bp = bufferPtr;
                        oldOutput = *op;
                    }
                    
                    *(bp) = charArray[i];

                    op++;

                    bp += 1;
                }
                if (oldOutput == VALUE && key != "")
                    (currSection ?? this[""])[key] = new string(bufferPtr, 0, (int)(bp-bufferPtr));
            }
        }

        /// <summary>
        /// Runs the Moore automaton asynchronously with its results going into an in-memory pipe,
        /// and builds sections from what the pipe delivers.
        /// </summary>
        private void OpenAsync(Stream iniFile)
        {
            Stream pipe = new Pipe();

            var parameters = new RunParameters();
            parameters.Input = iniFile;
            parameters.Output = pipe;
            parameters.WriteEcho = true;

            mooreAutomaton.Reset();
            // The automaton writes into the pipe while this method reads from it.
            var asyncResult = mooreAutomaton.RunAsync(parameters);

            var oldOutput = NOTHING;
            var buffer = new StringBuilder();
            
            Section currSection = null;
            string key = "";
            // Decodes the records the run writes into the pipe.
            BinaryReader inputReader = new BinaryReader(pipe);
            int output;
            char character;
           
            // The loop ends when a read throws: Run closes the pipe when it is done, and the
            // pipe, once drained, returns short.
            while (true)
            {
                try
                {
                    
                    // Each record is read as two Int32 values, the character first and its output
                    // second.
                    character = (char)inputReader.ReadInt32();
                    output = inputReader.ReadInt32();

                }
                catch
                {
                    break;
                }
                // Applies the same commit rules as the loop in Open.
                if(output != oldOutput)
                {
                    if(output == NOTHING)
                    {
                        switch(oldOutput)
                        {
                            case SECTION_NAME:
                                currSection = this[buffer.ToString()];
                                break;
                            case KEY:
                                key = buffer.ToString();
                                break;
                            case VALUE:
                                if (key == "") break;
                                if(currSection == null)
                                {
                                    currSection = this[""];
                                }
                                currSection[key] = buffer.ToString();
                                break;
                        }
                    }
                    else
                        buffer = new StringBuilder();
                    oldOutput = output;
                }
                buffer.Append(character);
            }
            if (oldOutput == VALUE && key != "")
                (currSection ?? this[""])[key] = buffer.ToString();
            // Throws here what the run threw.
            mooreAutomaton.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Writes a "[name]" line per section, then a "key=value" line per entry. The unnamed
        /// section gets no header, so its entries read back into it only if no header precedes
        /// them. Sections created only by reading the indexer are written as headers with no
        /// entries.
        /// </summary>
        public void Save(StreamWriter writer)
        {
            foreach(var section in sections)
            {
                if(!string.IsNullOrEmpty(section.Key))
                    writer.WriteLine("[{0}]", section.Key);
                foreach (var entry in section.Value.keys)
                {
                    writer.WriteLine("{0}={1}", entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// Returns the named section, adding an empty one when it is absent. Reading therefore
        /// never yields null, but it does grow sections.
        /// </summary>
        public Section this[string sectionName] 
        {
            get 
            {
                if (sections.ContainsKey(sectionName))
                    return sections[sectionName];
                else
                {
                    Section emptySection = new Section();
                    sections.Add(sectionName, emptySection);
                    return emptySection;
                }
            }
        }
    }
}
