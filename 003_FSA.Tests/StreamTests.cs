/*
 * Drives Run and RunAsync on small Moore automata and reads back what they write, each value as a
 * four-byte Int32, decoding with BinaryReader until the stream ends. Run reads characters by
 * default or Int32 values when asked, and may echo each input before its output. RunAsync writes
 * into a Pipe while the test reads from it, which relies on the pipe blocking, timing out and
 * reporting its end as the Pipe tests check.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FSA;
using Xunit;

#endregion

namespace FSA.Tests {
    /// <summary>
    /// Tests of FiniteStateAutomaton.Run and RunAsync, and of the Pipe they write into.
    /// </summary>
    public class StreamTests {
        /// <summary>
        /// Outputs 1 after a word character and 0 after any other character.
        /// </summary>
        private static MooreAutomaton Words() {
            // Characters matching \w map to state 1, the rest to 0; both states share the table,
            // so the next state depends only on the character read.
            var table = new MooreAsciiTableGenerator { Expressions = { { @"\w", 1 } } }.GenerateTable();
            return new MooreAutomaton(new[] { new MooreState { Table = table, Output = 0 }, new MooreState { Table = table, Output = 1 } });
        }

        private static List<Int32> ReadAll(Stream stream) {
            var reader = new BinaryReader(stream);
            var values = new List<Int32>();
            // Values are read until BinaryReader meets the end of the stream; a trailing partial
            // value would be dropped too.
            while (true) {
                try {
                    values.Add(reader.ReadInt32());
                } catch (EndOfStreamException) {
                    return values;
                }
            }
        }

        [Fact]
        public void RunInCharModeWritesEachCharacterWithItsOutput() {
            var output = new MemoryStream();
            Words().Run(new RunParameters { Input = new MemoryStream(Encoding.ASCII.GetBytes("a b")), Output = output, WriteEcho = true });
            // With WriteEcho each character goes out as an Int32 before its output: 'a' then 1, '
            // ' then 0, 'b' then 1. The bytes are read from a copy, so reading starts at the
            // beginning whatever position Run left.
            Assert.Equal(new[] { 'a', 1, ' ', 0, 'b', 1 }, ReadAll(new MemoryStream(output.ToArray())));
        }

        [Fact]
        public void RunInInt32ModeReadsEverySymbolIncludingZero() {
            var input = new MemoryStream();
            var writer = new BinaryWriter(input);
            foreach (var symbol in new[] { 1, 0, 1, 1, 0 })
                writer.Write(symbol);
            // Rewinds so Run reads the five symbols from the start.
            input.Position = 0;
            var output = new MemoryStream();
            var fsa = AutomatonTests.Parity();
            // In Int32 mode the symbol 0 is read like any other, not taken as an end.
            fsa.Run(new RunParameters { Input = input, Output = output, ReaderMode = RunParameters.IOMode.Int32, WriteEcho = true });
            output.Position = 0;
            // Echo and output pairs from state 0: (1,1), (0,1), (1,0), (1,1), (0,1).
            Assert.Equal(new[] { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 }, ReadAll(output));
            // The last symbol led to state 1, yet the automaton is in state 0 after Run.
            Assert.Equal(0, fsa.CurrentState);
            // The bytes of 0xE9 do not decode as one character.
            var table = new MooreAsciiTableGenerator { Size = 256, SpecificCharacters = { { '\u00e9', 1 } } }.GenerateTable();
            // BitConverter gives the bytes in the machine's order and BinaryReader reads
            // little-endian, so on a little-endian machine this reads back as 233, within the
            // 256-entry table.
            input = new MemoryStream(BitConverter.GetBytes(0xE9));
            output = new MemoryStream();
            new MooreAutomaton(new[] { new MooreState { Table = table }, new MooreState { Table = table, Output = 5 } })
                .Run(new RunParameters { Input = input, Output = output, ReaderMode = RunParameters.IOMode.Int32 });
            // Without WriteEcho only the output of state 1, 5, is written.
            Assert.Equal(new[] { 5 }, ReadAll(new MemoryStream(output.ToArray())));
        }

        [Fact]
        public void RunAsyncWritesOutputsIntoPipeAndClosesIt() {
            // The 10-second read timeout keeps the test from hanging if the run never closes the
            // pipe.
            var pipe = new Pipe { ReadTimeout = 10000 };
            Words().RunAsync(new RunParameters { Input = new MemoryStream(Encoding.ASCII.GetBytes("ab c")), Output = pipe });
            // Each of "ab c" gives 1 for a word character and 0 for the space.
            Assert.Equal(new[] { 1, 1, 0, 1 }, ReadAll(pipe));
            Assert.True(pipe.IsWriteClosed);
            pipe = new Pipe { ReadTimeout = 10000 };
            var fsa = Words();
            var result = fsa.RunAsync(new RunParameters { Input = new MemoryStream(Encoding.UTF8.GetBytes("a\u00e9")), Output = pipe });
            Assert.Equal(new[] { 1 }, ReadAll(pipe));
            // The failure reaches the caller through EndInvoke; ReadAll still ended, so the pipe
            // reported its end after the failure too.
            Assert.Throws<IndexOutOfRangeException>(() => fsa.EndInvoke(result));
        }

        [Fact]
        public void PipeCarriesBytesAcrossThreadsAndReadsShortOnceWriteIsClosed() {
            // Ten bytes go through a pipe built with 4 while another thread writes them and then
            // closes the write side.
            var pipe = new Pipe(4) { ReadTimeout = 10000 };
            var bytes = Enumerable.Range(1, 10).Select(i => (Byte)i).ToArray();
            var writer = new Thread(() => { pipe.Write(bytes, 0, bytes.Length); pipe.CloseWrite(); });
            writer.Start();
            var buffer = new Byte[16];
            // Read asks for 16 and returns the 10 written once the write side is closed; a further
            // read gives 0.
            Assert.Equal(10, pipe.Read(buffer, 0, 16));
            Assert.Equal(bytes, buffer.Take(10));
            Assert.Equal(0, pipe.Read(buffer, 0, 1));
        }

        [Fact]
        public void PipeReadTimesOutAndClosedPipeGivesWhatIsLeftAndRefusesWrites() {
            var pipe = new Pipe(8) { ReadTimeout = 20 };
            // Nothing was written, so the read waits its 20 ms and throws TimeoutException.
            Assert.Throws<TimeoutException>(() => pipe.Read(new Byte[1], 0, 1));
            pipe.Write(new Byte[] { 1, 2, 3 }, 0, 3);
            // Close still lets the 3 unread bytes be read, but later writes are refused with
            // IOException.
            pipe.Close();
            Assert.Equal(3, pipe.Read(new Byte[8], 0, 8));
            Assert.Throws<IOException>(() => pipe.Write(new Byte[1], 0, 1));
            // A transfer that ends after the timeout but is complete does not throw.
            var bytes = new Byte[1 << 24];
            // With 1 ms timeouts, 1 << 24 bytes, 16,777,216, are written and then read back on the
            // same thread.
            pipe = new Pipe { ReadTimeout = 1, WriteTimeout = 1 };
            pipe.Write(bytes, 0, bytes.Length);
            Assert.Equal(bytes.Length, pipe.Read(bytes, 0, bytes.Length));
        }

        [Fact]
        public void PipePositionStaysWithinTheDataHeld() {
            var pipe = new Pipe(8);
            pipe.Write(new Byte[] { 0, 1, 2, 3, 4, 5 }, 0, 6);
            // Ten bytes pass through a pipe built with 8; bytes 0 to 5 have already been read.
            pipe.Read(new Byte[6], 0, 6);
            pipe.Write(new Byte[] { 6, 7, 8, 9 }, 0, 4);
            // Position counts from the first byte ever written: 1 is refused, as is 11, past the
            // 10 written, while 3 is accepted.
            Assert.Throws<ArgumentOutOfRangeException>(() => pipe.Position = 1);
            Assert.Throws<ArgumentOutOfRangeException>(() => pipe.Position = 11);
            pipe.Position = 3;
            var buffer = new Byte[7];
            // Reading from 3 gives the already-read 3 to 5 again, then 6 to 9.
            pipe.Read(buffer, 0, 7);
            Assert.Equal(new Byte[] { 3, 4, 5, 6, 7, 8, 9 }, buffer);
        }
    }
}
