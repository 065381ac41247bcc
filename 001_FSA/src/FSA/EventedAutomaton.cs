#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace FSA {
    /// <summary>
    /// Provides wrapper class for automatons. It allows an event-like behaviour of automatons.
    /// By using this class you can attach handles to occurences such as state change, output
    /// change or move done.
    /// </summary>
    public class EventedAutomaton : FiniteStateAutomaton {
        private readonly FiniteStateAutomaton fsa;
        private Int32 lastOutput;
        /// <summary>
        /// These count the moves since the last output change and the last state change. Both
        /// restart at 1 on the move that causes the change.
        /// </summary>
        private Int32 outputTime;
        private Int32 stateTime;
        #region Events

        /// <summary>
        /// Handler that is raised when the fsa changes state
        /// </summary>
        public event EventHandler<FsaEventArgs> StateChanged;

        /// <summary>
        /// Raised when output has been changed
        /// </summary>
        public event EventHandler<FsaEventArgs> OutputChange;

        /// <summary>
        /// Raised once a move has completed
        /// </summary>
        public event EventHandler<FsaEventArgs> Moved;

        #endregion

        /// <summary>
        /// Output of the fsa since last output change
        /// </summary>
        private readonly List<Int32> outputInput = new List<int>();

        /// <summary>
        /// states that the fsa went through since last output change
        /// </summary>
        private readonly List<Int32> outputStates = new List<Int32>();

        /// <summary>
        /// Contains the input that was received by fsa since state change
        /// </summary>
        private readonly List<Int32> stateInput = new List<int>();

        /// <summary>
        /// Output produced by fsa since current state has been entered
        /// </summary>
        private readonly List<Int32> stateOutput = new List<Int32>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EventedAutomaton"/> class.
        /// </summary>
        /// <param name="fsa">The fsa to wrap.</param>
        public EventedAutomaton(FiniteStateAutomaton fsa) { this.fsa = fsa; CurrentState = fsa.CurrentState; }

        /// <summary>
        /// Gets the output-fittred input that has been recenlty set to the fsa.
        /// </summary>
        /// <value>The output-fittred input.</value>
        public IEnumerable<Int32> OutputInput { get { return outputInput; } }

        /// <summary>
        /// Gets the states through which the fsa went after last output change.
        /// </summary>
        /// <value>The output states.</value>
        public IEnumerable<Int32> OutputStates { get { return outputStates; } }

        /// <summary>
        /// Gets the output of the fsa caused by input since last state change.
        /// </summary>
        /// <value>Output of last state.</value>
        public IEnumerable<Int32> StateOutput { get { return stateOutput; } }

        /// <summary>
        /// Gets the input fsa received since the last state change.
        /// </summary>
        /// <value>Input of last state.</value>
        public IEnumerable<Int32> StateInput { get { return stateInput; } }

        /// <summary>
        /// Gets the fsa that is being wrapped.
        /// </summary>
        /// <value>The fsa.</value>
        public FiniteStateAutomaton Fsa { get { return fsa; } }

        /// <summary>
        /// Invokes the Moved Event if in method
        /// </summary>
        /// <param name="e"></param>
        private void InvokeMoved(FsaEventArgs e) { var event_ = Moved; if (event_ != null) event_(this, e); }

        /// <summary>
        /// Invokes the StateChanged Event if in method
        /// </summary>
        /// <param name="e"></param>
        private void InvokeStateChanged(FsaEventArgs e) { var event_ = StateChanged; if (event_ != null) event_(this, e); }

        /// <summary>
        /// Invokes the OutputChanged event if in method
        /// </summary>
        /// <param name="e"></param>
        private void InvokeOutputChange(FsaEventArgs e) { var event_ = OutputChange; if (event_ != null) event_(this, e); }

        /// <summary>
        /// Sets the automaton to initial state
        /// </summary>
        public override void Reset() {
            lastOutput = 0;
            outputTime = stateTime = 0;
            outputStates.Clear();
            outputInput.Clear();
            stateOutput.Clear();
            stateInput.Clear();
            Fsa.Reset();
            CurrentState = Fsa.CurrentState;
        }

        /// <summary>
        /// Sends a signal to automaton.
        /// </summary>
        /// <param name="input"></param>
        /// <returns>Output produced by automaton</returns>
        public override Int32 Send(Int32 input) {
            // Captured before Send so that a state change can be detected afterwards.
            Int32 beforeState = Fsa.CurrentState;
            Int32 result = Fsa.Send(input);
            CurrentState = Fsa.CurrentState;
            // A single args object is shared by the OutputChange, StateChanged and Moved handlers.
            var ourEvent = new FsaEventArgs {
                CurrentState = Fsa.CurrentState,
                Output = result,
                What = FsaEvents.OutputChanged,
                PreviousOutput = lastOutput,
                State = beforeState,
                Automaton = this
            };
            // After Reset, lastOutput is 0, so a first move with output 0 raises no OutputChange.
            if (result != lastOutput) {
                InvokeOutputChange(ourEvent);
                // The history is cleared after the handler runs, so handlers still see the run
                // that just ended.
                outputTime = 0;
                outputStates.Clear();
                outputInput.Clear();
            }
            lastOutput = result;
            outputTime++;
            // Added after the clearing, so a new run starts with this move.
            outputStates.Add(Fsa.CurrentState);
            outputInput.Add(input);
            if (beforeState != Fsa.CurrentState) {
                InvokeStateChanged(ourEvent);
                stateOutput.Clear();
                stateInput.Clear();
                stateTime = 0;
            }
            stateTime++;
            stateOutput.Add(result);
            stateInput.Add(input);
            // Moved fires last, after all history lists are updated.
            InvokeMoved(ourEvent);
            return result;
        }

        /// <summary>
        /// Creates a shallow copy of the automaton
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// All class members added in inherited classed will be copied.
        /// </remarks>
        public override FiniteStateAutomaton ShallowCopy() {
            // The handler lists are copied. The counters and history start empty in the copy.
            return new EventedAutomaton(Fsa.ShallowCopy()) { Moved = Moved, OutputChange = OutputChange, StateChanged = StateChanged };
        }

        /// <summary>
        /// Creates a shallow copy of the automaton, with the wrapped automaton in its current state
        /// </summary>
        /// <returns></returns>
        public override FiniteStateAutomaton StateCopy() {
            return new EventedAutomaton(Fsa.StateCopy()) { Moved = Moved, OutputChange = OutputChange, StateChanged = StateChanged };
        }
    }
}
