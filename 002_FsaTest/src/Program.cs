/*
 * Runs the FSA library through a demonstration, then a timing test. It builds Moore automata from
 * transition tables produced by ASCII table generators that are keyed by regular expressions. It
 * feeds one sample string through such an automaton directly, then through an output-mapping
 * wrapper and an event wrapper, then through a parsing automaton and a Mealy automaton. It then
 * times building, saving and reparsing a 100-section INI file in three parse modes. Both wrappers
 * share wordAutomaton, so it is reset before each new pass over the input.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FSA;

namespace FsaTest
{
    class Program
    {
        static void Main()
        {
            {
                // This block only builds a two-state machine and throws it away.
                MooreState[] states = new MooreState[2];

                states[0] = new MooreState
                {
                    Table = new[] { 0, 1 },
                    Output = 0
                };
                states[1] = new MooreState
                {
                    Table = new[] { 1, 0 },
                    Output = 1
                };

                new MooreAutomaton(states);
            }

            var wordStates = new MooreState[3];

            // States 0 and 1 get identical generator settings, whitespace paired with 0 and word
            // characters with 1, and differ only in Output. Their tables therefore match, and only
            // the emitted value tells the two states apart.
            wordStates[0] = new MooreState
            {
                Table = new MooreAsciiTableGenerator {
                    EmptyTransition = 2,
                    Expressions = {
                        { @"\s", 0 },
                        { @"\w", 1 },
                    }
                }.GenerateTable(),
                Output = 0
            };
            wordStates[1] = new MooreState
            {
                Table = new MooreAsciiTableGenerator {
                    EmptyTransition = 2,
                    Expressions = {
                        { @"\s", 0 },
                        { @"\w", 1 },
                    }
                }.GenerateTable(),
                Output = 1
            };
            // This state has no expressions, only EmptyTransition set to 2, unlike states 0 and 1.
            wordStates[2] = new MooreState
            {
                Table = new MooreAsciiTableGenerator {
                    EmptyTransition = 2,
                }.GenerateTable(),
                Output = 2
            };

            var wordAutomaton = new MooreAutomaton(wordStates);

            // The ten characters mix letters, spaces and '#', which matches neither \s nor \w.
            // Every pass below covers all three kinds of character.
            const string input = "abc de #fg";
            int length = input.Length;

            // Each Send result is written with no separator, so this pass prints ten values on one
            // line.
            for (int i = 0; i < length; i++)
            {
                Console.Write(wordAutomaton.Send(input[i]));
            }

            Console.WriteLine();

            // The wrapper is built around wordAutomaton itself. The collection initializer fills
            // OutputMap with outputs 0, 1 and 2, and the spaces padding each label keep the
            // printed tokens apart.
            var mappedAutomaton = new OutputMappedAutomaton<string>(wordAutomaton)
            {
                OutputMap =
                {
                    {0, " SPACE "},
                    {1, " WORD "},
                    {2, " ERROR "}
                }
            };

            // wordAutomaton has already consumed the input in the loop above. It is reset before the
            // input is sent again through the wrapper built on it.
            wordAutomaton.Reset();

            for (int i = 0; i < length; i++)
            {
                Console.Write(mappedAutomaton.SendAndMap(input[i]));
            }

            Console.WriteLine();

            var eventedAutomaton = new EventedAutomaton(wordAutomaton);
            // The handler acts only when the output that was left had the value 1. It rebuilds the
            // text by casting each int in e.Automaton.OutputInput back to char.
            eventedAutomaton.OutputChange += (sender, e) =>
            {
                if (e.PreviousOutput == 1)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (int symbol in e.Automaton.OutputInput)
                    {
                        builder.Append((char)symbol);
                    }

                    Console.WriteLine("Word: {0}", builder);
                }
            };
            // Prints one line per state change, taking the source state from e.State and the
            // target from e.CurrentState.
            eventedAutomaton.StateChanged += (sender, e) => Console.WriteLine("Transition: q{0} -> q{1}", e.State, e.CurrentState);

            wordAutomaton.Reset();

            // Send's return value is dropped here, so everything printed in this pass comes from
            // the two handlers.
            for (int i = 0; i < length; i++)
            {
                eventedAutomaton.Send(input[i]);
            }

            Console.WriteLine();

            // This machine gives the same three-state layout as wordAutomaton. Here the expressions
            // are attached to each state, not turned into tables beforehand.
            var parsingAutomaton = new ParsingAutomaton(new[]
            {
                new ParsingState {
                    // As in wordStates, only Output tells the first two states apart. This
                    // automaton is new and has had no input yet, so it needs no reset.
                    EmptyTransition = 2,
                    Expressions = {
                        { @"\s", 0 },
                        { @"\w", 1 },
                    },
                    Output = 0
                },
                new ParsingState {
                    EmptyTransition = 2,
                    Expressions = {
                        { @"\s", 0 },
                        { @"\w", 1 },
                    },
                    Output = 1
                },
                new ParsingState {
                    EmptyTransition = 2,
                    Output = 2
                }
            });

            for (int i = 0; i < length; i++)
            {
                Console.Write(parsingAutomaton.Send(input[i]));
            }

            Console.WriteLine();

            var mealyStates = new MealyState[2];

            // Each Mealy table entry is a MealySymbol that carries both a State and an Output. In
            // state 0, whitespace pairs with Output 0 and word characters with Output 1, both with
            // State 0. The empty transition pairs Output 2 with State 1.
            mealyStates[0] = new MealyState
            {
                    Table = new MealyAsciiTableGenerator {
                        EmptyTransition =
                            new MealySymbol {
                                Output = 2,
                                State = 1,
                            },
                        Expressions = {
                            {
                                @"\s",
                                new MealySymbol {
                                    Output = 0,
                                    State = 0,
                                }
                            },
                            {
                                @"\w",
                                new MealySymbol {
                                    Output = 1,
                                    State = 0,
                                }
                            },
                        }
                    }.GenerateTable()
            };

            // State 1 has only the empty transition, Output 2 with State 1, and no expressions.
            mealyStates[1] = new MealyState {
                Table = new MealyAsciiTableGenerator {
                    EmptyTransition =
                        new MealySymbol {
                            Output = 2,
                            State = 1,
                        },
                }.GenerateTable()
            };

            var mealyAutomaton = new MealyAutomaton(mealyStates);

            MooreState[] sinkStates = new MooreState[3];

            sinkStates[0] = new MooreState
            {
                Table = new[] {0, 1, 2},
                Output = 3
            };
            sinkStates[1] = new MooreState
            {
                Table = new[] {0, 1, 2},
                Output = 4
            };
            sinkStates[2] = new MooreState
            {
                Table = new[] {2, 2, 2}, // snake
                Output = 5
            };

            var sinkAutomaton = new MooreAutomaton(sinkStates);

            for (int i = 0; i < input.Length; i++)
            {
                Console.Write(mealyAutomaton.Send(input[i]));
            }

            Console.WriteLine();
            Console.WriteLine();
            // Waits for a key press before the INI timing section starts.
            Console.ReadKey();

            Console.WriteLine("INI files");
            Console.WriteLine();

            var time = DateTime.Now;
            var ini = new IniFile();

            // The nested loops write 100 sections with 100 keys each, 10,000 values in all. For
            // example r = 3 and t = 7 sets "Key 3.7" in "Section 3" to "7".
            for (int r = 0; r < 100; r++)
            {
                for (int t = 0; t < 100; t++)
                {
                    ini[$"Section {r}"][$"Key {r}.{t}"] = t.ToString();
                }
            }

            // Elapsed times come from subtracting DateTime.Now readings, so they include
            // everything between the two reads.
            Console.WriteLine("Generate: {0}", DateTime.Now - time);

            // test.txt is created in the current working directory. The writer is closed before
            // the file is opened for reading below.
            var streamWriter = File.CreateText("test.txt");
            time = DateTime.Now;
            ini.Save(streamWriter);
            streamWriter.Close();

            Console.WriteLine("Save to a file: {0}", DateTime.Now - time);
            Console.WriteLine();

            Console.WriteLine("Parsing");
            var stream = File.OpenRead("test.txt");
            // A new IniFile is created before each parse, so no run starts with data left over
            // from an earlier one.
            ini = new IniFile();
            time = DateTime.Now;
            ini.Open(stream, IniFile.ParseModes.ClassicParsing);
            stream.Close();

            // The classic parse time is the baseline that later runs are measured against as a
            // percentage.
            TimeSpan value = DateTime.Now - time;
            Console.WriteLine("Classic: {0} (100%)", value);

            stream = File.OpenRead("test.txt");
            ini = new IniFile();
            time = DateTime.Now;
            ini.Open(stream, IniFile.ParseModes.FastMoore);
            stream.Close();

            var ts = DateTime.Now - time;
            // The percentage is the run time times 100, divided by the classic time and rounded to
            // two decimals. For example 40 ms against 80 ms gives 50. If the classic run measured
            // 0 ms, the double division yields Infinity or NaN rather than throwing.
            double a = Math.Round((ts.TotalMilliseconds * 100) / value.TotalMilliseconds, 2);
            Console.WriteLine("Fast Moore Run: {0} ({1}%)", ts, a);

            stream = File.OpenRead("test.txt");
            ini = new IniFile();
            time = DateTime.Now;
            ini.Open(stream, IniFile.ParseModes.FastMealy);
            stream.Close();

            ts = DateTime.Now - time;
            a = Math.Round((ts.TotalMilliseconds * 100) / value.TotalMilliseconds, 2);
            Console.WriteLine("Fast Mealy Run: {0} ({1}%)", ts, a);

            // Holds the console open until a key is pressed.
            Console.ReadKey();
        }
    }
}
