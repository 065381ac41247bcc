/*
 * Builds small Moore, Mealy and parsing automata by hand and checks each behaviour against outputs
 * traced by hand: single steps with Send and SendSafe, Reset, the two kinds of copy, conversion
 * from Moore to Mealy, FastRun, the ASCII and integer table generators, and the evented and
 * mapping wrappers. Parity is shared with the stream tests, so changing its tables changes the
 * expectations there too. Every test builds its own automaton, because Send moves the state and
 * each expected output is traced from state 0.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using FSA;
using Xunit;

#endregion

namespace FSA.Tests {
    /// <summary>
    /// Tests of the Moore, Mealy and parsing automata, the table generators and the wrappers.
    /// </summary>
    public class AutomatonTests {
        /// <summary>
        /// The program's two-state machine: input 1 flips the state, and the output is the state.
        /// </summary>
        internal static MooreAutomaton Parity() {
            // Entry i of each Table gives the next state for input i, so state 0 stays on 0 and
            // moves on 1, and state 1 does the opposite.
            return new MooreAutomaton(new[] {
                new MooreState { Table = new[] { 0, 1 }, Output = 0 },
                new MooreState { Table = new[] { 1, 0 }, Output = 1 }
            });
        }

        /// <summary>
        /// A Mealy machine whose transition outputs differ from the outputs stored in its target
        /// states for the same input.
        /// </summary>
        private static MealyAutomaton TwoStateMealy(Int32 missingState) {
            // From state 0, input 0 goes to state 1 with output 7 and input 1 stays with output 8;
            // from state 1, input 0 goes back with 9 and input 1 goes to missingState with 6, so
            // passing 3 makes that transition point past the two states.
            return new MealyAutomaton(new[] {
                new MealyState { Table = new[] { new MealySymbol { State = 1, Output = 7 }, new MealySymbol { State = 0, Output = 8 } } },
                new MealyState { Table = new[] { new MealySymbol { State = 0, Output = 9 }, new MealySymbol { State = missingState, Output = 6 } } }
            });
        }

        [Fact]
        public void MooreSendMovesByTableAndCopiesKeepOrResetState() {
            var fsa = Parity();
            // Send returns the Output of the state it moves to: input 1 takes state 0 to 1, and
            // input 0 keeps state 1, so both calls give 1.
            Assert.Equal(1, fsa.Send(1));
            Assert.Equal(1, fsa.Send(0));
            // StateCopy keeps the current state 1, while ShallowCopy starts again at state 0.
            Assert.Equal(1, fsa.StateCopy().CurrentState);
            Assert.Equal(0, fsa.ShallowCopy().CurrentState);
            // The copies do not move the original, which is still in state 1, so input 1 brings it
            // back to 0.
            Assert.Equal(0, fsa.Send(1));
            fsa.Send(1);
            // After another move to state 1, Reset returns to state 0.
            fsa.Reset();
            Assert.Equal(0, fsa.CurrentState);
        }

        [Fact]
        public void MooreSendSafeRejectsInputOutsideTableAndTargetOutsideStates() {
            var fsa = new MooreAutomaton(new[] {
                new MooreState { Table = new[] { 1, 5 }, Output = 0 },
                new MooreState { Table = new[] { 0, 1 }, Output = 4 }
            });
            // From state 0, input 0 goes to state 1, whose output is 4.
            Assert.Equal(4, fsa.SendSafe(0));
            // Inputs 2 and -1 lie outside the two-entry table of state 1 and throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => fsa.SendSafe(2));
            Assert.Throws<ArgumentOutOfRangeException>(() => fsa.SendSafe(-1));
            fsa.Reset();
            // From state 0, input 1 names state 5 of only two; SendSafe throws and the state is
            // left at 0.
            Assert.Throws<InvalidOperationException>(() => fsa.SendSafe(1));
            Assert.Equal(0, fsa.CurrentState);
        }

        [Fact]
        public void ToMealyMergesEqualRowsAndGivesTheMooreOutputs() {
            var moore = new MooreAutomaton(new[] {
                new MooreState { Table = new[] { 0, 1, 2 }, Output = 3 },
                new MooreState { Table = new[] { 0, 1, 2 }, Output = 4 },
                new MooreState { Table = new[] { 2, 2, 2 }, Output = 5 }
            });
            // States 0 and 1 have the same row, and each of their Mealy transitions carries its
            // target's output, (0,3), (1,4) and (2,5), so the test expects those two rows to merge
            // and the table to keep two.
            var mealy = moore.ToMealy();
            Assert.Equal(2, mealy.GetTables().Q.GetLength(0));
            // Both automata start at state 0 and must give the same output after each input of
            // this sequence.
            foreach (var input in new[] { 0, 1, 1, 0, 2, 1, 0 })
                Assert.Equal(moore.Send(input), mealy.Send(input));
        }

        [Fact]
        public void FastRunGivesTheOutputsOfSendFromStateZero() {
            var input = new[] { 1, 0, 1, 1, 0 };
            var moore = Parity();
            // This move to state 1 must not matter, since FastRun is expected to start from state
            // 0.
            moore.Send(1);
            // From 0: input 1 goes to 1, 0 stays, 1 returns to 0, then 1 and 0 give state 1 twice,
            // so the outputs are 1, 1, 0, 1, 1.
            Assert.Equal(new[] { 1, 1, 0, 1, 1 }, moore.FastRun(input));
            // The Mealy machine gives transition outputs: 1 stays in 0 with 8, 0 goes to 1 with 7,
            // 1 stays in 1 with 6 twice, and 0 goes back with 9.
            Assert.Equal(new[] { 8, 7, 6, 6, 9 }, TwoStateMealy(1).FastRun(input));
        }

        [Fact]
        public void GetTablesRejectsStatesWithTablesOfOtherLengths() {
            var moore = new MooreAutomaton(new[] {
                new MooreState { Table = new[] { 0, 1 } },
                new MooreState { Table = new[] { 0 } }
            });
            var mealy = new MealyAutomaton(new[] {
                new MealyState { Table = new MealySymbol[2] },
                new MealyState { Table = new MealySymbol[1] }
            });
            // A two-entry table and a one-entry table cannot form one rectangular table, so
            // GetTables throws FsaException, and FastRun on the Mealy machine is expected to throw
            // the same.
            Assert.Throws<FsaException>(() => moore.GetTables());
            Assert.Throws<FsaException>(() => mealy.FastRun(new[] { 0 }));
        }

        [Fact]
        public void MealySendGivesTheTransitionOutput() {
            var mealy = TwoStateMealy(1);
            // Input 0 from state 0 goes to state 1 and gives 7; input 1 then stays in state 1 and
            // gives 6, the transition's own output.
            Assert.Equal(7, mealy.Send(0));
            Assert.Equal(6, mealy.Send(1));
            // SendSafe gives the same outputs as Send on valid moves: 9 on the way back to state
            // 0, and after Reset, 8 while staying in state 0.
            Assert.Equal(9, mealy.SendSafe(0));
            mealy.Reset();
            Assert.Equal(8, mealy.SendSafe(1));
            Assert.Equal(0, mealy.CurrentState);
        }

        [Fact]
        public void MealySendSafeRejectsInputOutsideTableAndTargetOutsideStates() {
            var mealy = TwoStateMealy(3);
            // Input 2 is past both two-entry tables.
            Assert.Throws<ArgumentOutOfRangeException>(() => mealy.SendSafe(2));
            mealy.SendSafe(0);
            // Input 1 in state 1 targets state 3; the throw leaves the state at 1.
            Assert.Throws<InvalidOperationException>(() => mealy.SendSafe(1));
            Assert.Equal(1, mealy.CurrentState);
        }

        [Fact]
        public void AsciiTableGeneratorAppliesEmptyThenExpressionsThenSpecificCharacters() {
            // The sections apply in order, each overriding the last: 9 everywhere, 1 on the
            // digits, then 2 on '5' alone.
            var table = new MooreAsciiTableGenerator {
                EmptyTransition = 9,
                Expressions = { { "[0-9]", 1 } },
                SpecificCharacters = { { '5', 2 } }
            }.GenerateTable();
            // The default size is 127 entries.
            Assert.Equal(127, table.Length);
            Assert.Equal(new[] { 9, 1, 2 }, new[] { table['a'], table['4'], table['5'] });
            var mealyTable = new MealyAsciiTableGenerator {
                Size = 256,
                SpecificCharacters = { { '\u00e9', new MealySymbol { State = 1, Output = 3 } } }
            }.GenerateTable();
            Assert.Equal(3, mealyTable[0xe9].Output);
        }

        [Fact]
        public void AsciiTableGeneratorRejectsSizeOutsideRangeAndCharacterBeyondSize() {
            var generator = new MooreAsciiTableGenerator { SpecificCharacters = { { '\u00e9', 1 } } };
            // 126 and 257 are refused, while the default 127 and the 256 used above are accepted.
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.Size = 126);
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.Size = 257);
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.GenerateTable());
        }

        [Fact]
        public void TableGeneratorAppliesTransitionsThenHashTransitionsAndRejectsKeysOutsideSize() {
            var generator = new TableGenerator { EmptyTransition = 4, Transitions = { { 5, 1 }, { 6, 1 } } };
            // HashTransitions are applied after Transitions, so key 5 ends with 2 instead of 1,
            // while entry 0 keeps EmptyTransition 4.
            generator.HashTransitions.Add(5, 2);
            var table = generator.GenerateTable();
            Assert.Equal(128, table.Length);
            Assert.Equal(new[] { 4, 2, 1 }, new[] { table[0], table[5], table[6] });
            // The default size is 128, so key 128 is one past the last index and makes
            // GenerateTable throw.
            generator.Transitions.Add(128, 1);
            Assert.Throws<ArgumentOutOfRangeException>(() => generator.GenerateTable());
        }

        [Fact]
        public void ParsingAutomatonTriesSpecificCharactersThenExpressionsThenEmptyTransition() {
            // State 0 tries its specific characters first, then its expressions in turn, and falls
            // back to EmptyTransition 3; states 1 to 3 only supply outputs.
            var fsa = new ParsingAutomaton(new[] {
                new ParsingState {
                    EmptyTransition = 3,
                    SpecificCharacters = { { 'a', 2 } },
                    Expressions = { { "^[a-z]$", 1 }, { "^[0-9]+$", 2 } },
                    Output = 0
                },
                new ParsingState { Output = 10 },
                new ParsingState { Output = 20 },
                new ParsingState { Output = 30 }
            });
            // 'a' also matches the first expression, yet the specific character wins and leads to
            // state 2.
            Assert.Equal(20, fsa.Send('a'));
            fsa.Reset();
            // 'b' matches only the one-letter expression and leads to state 1.
            Assert.Equal(10, fsa.Send('b'));
            fsa.Reset();
            // A string input is matched by the expressions, and "42" matches the digit one.
            Assert.Equal(20, fsa.Send("42"));
            fsa.Reset();
            // An Int32 input gives the same result as the string "42", not the empty transition.
            Assert.Equal(20, fsa.Send(42));
            fsa.Reset();
            // Nothing matches '#', so EmptyTransition leads to state 3.
            Assert.Equal(30, fsa.Send('#'));
        }

        [Fact]
        public void EventedAutomatonRaisesEventsAndKeepsHistories() {
            // The wrapper passes inputs to Parity, raising OutputChange, then StateChanged, then
            // Moved for each send.
            var fsa = new EventedAutomaton(Parity());
            var events = new List<String>();
            fsa.OutputChange += (sender, e) => events.Add(String.Format("output {0}->{1} after {2}", e.PreviousOutput, e.Output, String.Join("", e.Automaton.OutputInput)));
            fsa.StateChanged += (sender, e) => events.Add(String.Format("state {0}->{1}", e.State, e.CurrentState));
            fsa.Moved += (sender, e) => events.Add("moved");
            // Input 1 changes both output and state; the two 0s change neither and raise only
            // Moved; the last 1 changes both again. At each output change the handler sees the
            // inputs since the previous change, "100", and the history then restarts with the
            // input that caused it.
            foreach (var input in new[] { 1, 0, 0, 1 })
                fsa.Send(input);
            Assert.Equal(new[] {
                "output 0->1 after ", "state 0->1", "moved", "moved", "moved",
                "output 1->0 after 100", "state 1->0", "moved"
            }, events);
            // After the last change each history holds just that step: input 1, state 0 and output
            // 0.
            Assert.Equal(new[] { 1 }, fsa.OutputInput);
            Assert.Equal(new[] { 0 }, fsa.OutputStates);
            Assert.Equal(new[] { 1 }, fsa.StateInput);
            Assert.Equal(new[] { 0 }, fsa.StateOutput);
            // Input 0 keeps state 0, so its output is added to StateOutput.
            fsa.Send(0);
            Assert.Equal(new[] { 0, 0 }, fsa.StateOutput);
            fsa.Send(1);
            Assert.Equal(1, fsa.CurrentState);
            // The state copy keeps state 1, and input 0 keeps it there with output 1.
            Assert.Equal(1, fsa.StateCopy().Send(0));
            // Reset clears the histories and returns the wrapped automaton to state 0.
            fsa.Reset();
            Assert.Empty(fsa.OutputInput);
            Assert.Empty(fsa.StateOutput);
            Assert.Equal(0, fsa.Fsa.CurrentState);
        }

        [Fact]
        public void MappingWrappersConvertInputsAndOutputs() {
            // Input 1 moves Parity to state 1, whose output 1 maps to "odd".
            var outputMapped = new OutputMappedAutomaton<String>(Parity()) { OutputMap = { { 0, "even" }, { 1, "odd" } } };
            Assert.Equal("odd", outputMapped.SendAndMap(1));
            var inputMapped = new InputMappedAutomaton<Char>(Parity()) { InputMap = { { 'x', 1 } } };
            Assert.Equal(1, inputMapped.Send('x'));
            // The shallow copy keeps the input map but starts at state 0, so 'x' still moves it to
            // state 1.
            Assert.Equal(1, ((InputMappedAutomaton<Char>)inputMapped.ShallowCopy()).Send('x'));
            var mapped = new MappedAutomaton<Char, String>(Parity()) { InputMap = { { 'x', 1 }, { 'y', 0 } }, OutputMap = { { 0, "even" }, { 1, "odd" } } };
            // 'x' maps to input 1, moving to state 1 with output "odd".
            Assert.Equal("odd", mapped.Send('x'));
            Assert.Equal(1, mapped.CurrentState);
            // The state copy starts in state 1 and 'y', input 0, keeps it there; the shallow copy
            // below starts at 0 and 'x' moves it to 1.
            Assert.Equal("odd", ((MappedAutomaton<Char, String>)mapped.StateCopy()).Send('y'));
            Assert.Equal("odd", ((MappedAutomaton<Char, String>)mapped.ShallowCopy()).Send('x'));
            // The copies leave the original in state 1: 'y' stays there and 'x' then returns to
            // state 0.
            Assert.Equal("odd", mapped.Send('y'));
            Assert.Equal("even", mapped.Send('x'));
            // The two functions take the place of the maps: true gives input 1, which flips the
            // state on each send.
            var match = new MatchAutomaton<Boolean, String>(Parity()) { InputMatch = b => b ? 1 : 0, OutputMatch = o => o == 1 ? "odd" : "even" };
            Assert.Equal("odd", match.Send(true));
            Assert.Equal("even", match.Send(true));
        }
    }
}
