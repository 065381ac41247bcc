#region Using Directives

using System;
using System.Threading;
using System.IO;
using System.Runtime.Remoting.Messaging;

#endregion

namespace FSA {
    #region FSA base

    /// <summary>
    /// Provides FSA(finite state automaton) base, all automata must derive from this class
    /// </summary>
    public abstract class FiniteStateAutomaton {
        /// <summary>
        /// Kept private so that StateCopy can copy it onto another instance, which the protected
        /// setter alone would not allow from outside a derived class.
        /// </summary>
        private Int32 currentState;

        private delegate void RunDelegate(RunParameters parameters);

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Sends a signal to automaton.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public abstract Int32 Send(Int32 input);

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public abstract FiniteStateAutomaton ShallowCopy();

        /// <summary>
        /// Creates a shallow copy of the automaton, however sets current state of copied automaton
        /// to current state of parent automaton
        /// </summary>
        /// <returns></returns>
        public virtual FiniteStateAutomaton StateCopy() {
            // ShallowCopy starts the copy in state 0, so the current state is copied over
            // afterwards.
            var fsa = ShallowCopy();
            fsa.currentState = currentState;
            return fsa;
        }

        /// <summary>
        /// Gets or sets current state of the automaton
        /// </summary>
        public Int32 CurrentState { get { return currentState; } protected set { currentState = value; } }


        /// <summary>
        /// Function to use with <see cref="RunAsync" />.
        /// Reads BinaryReader and writes to BinaryWriter
        /// </summary>
        /// <param name="p"></param>
        public void Run(RunParameters p) {
            // A thread's name can be set only once, and pool threads are reused.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "FSA async";
            // clone automaton
            // Run works on a copy, so the state of this instance is not changed by the background
            // run.
            FiniteStateAutomaton fsa = StateCopy();
            // if we are processing binary data
            if (p.ReaderMode == RunParameters.IOMode.Int32) {
                // Int32 mode reads raw 4-byte integers. Every other ReaderMode value takes the
                // char path below.
                var br = new BinaryReader(p.Input);
                var bw = new BinaryWriter(p.Output);
                while (br.BaseStream.Position < br.BaseStream.Length) {
                    var c = br.ReadInt32();
                    var r = fsa.Send(c);
                    if (p.WriteEcho)
                        bw.Write(c);
                    bw.Write(r);
                    bw.Flush();
                }
            } else {
                var sr = new StreamReader(p.Input);
                // The writer is closed, and the output stream with it, only in the char path, also
                // when Send throws, so that a reader of the output is not left waiting.
                using (var bw = new BinaryWriter(p.Output)) {
                    int c;
                    // Read returns -1 at the end of the stream. The "> 0" test also stops on a
                    // character with code 0.
                    while ((c = sr.Read()) > 0) {
                        var r = fsa.Send(c);
                        if (p.WriteEcho)
                            bw.Write(c);
                        bw.Write(r);
                    }
                }
            }


        }

        #endregion


        /// <summary>
        /// Asynchronously runs the specified fsa and streams data waiting for results.
        /// </summary>
        /// <param name="parameters">The parameters for the Run method.</param>
        /// <returns>IAsyncResult that can be used with this object's EndInvoke method.</returns>
        public IAsyncResult RunAsync(RunParameters parameters) {
            var fn = new RunDelegate(Run);
            // The delegate runs Run on a thread pool thread. The returned result is the only
            // handle to the run.
            return fn.BeginInvoke(parameters, null, null);
        }

        /// <summary>
        /// Waits for a run started by <see cref="RunAsync" /> to end, and throws what the run threw.
        /// </summary>
        /// <param name="result">The result that RunAsync returned.</param>
        public void EndInvoke(IAsyncResult result) { ((RunDelegate)((AsyncResult)result).AsyncDelegate).EndInvoke(result); }
    }
}
