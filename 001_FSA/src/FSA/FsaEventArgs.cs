#region Using Directives

using System;

#endregion

namespace FSA {
    /// <summary>
    /// Contains data about an event
    /// </summary>
    public class FsaEventArgs : EventArgs {
        /// <summary>
        /// This is the state after the move. State holds the state before it.
        /// </summary>
        private Int32 currentState;
        /// <summary>
        /// EventedAutomaton sets this to OutputChanged for all three of its events, including
        /// StateChanged and Moved.
        /// </summary>
        private FsaEvents what = FsaEvents.NothingHappened;
        private Int32 output;
        private Int32 previousOutput;
        private Int32 state;
        private EventedAutomaton automaton;


        /// <summary>
        /// The current state that occured after movment
        /// </summary>
        public Int32 CurrentState { get { return currentState; } set { currentState = value; } }

        /// <summary>
        /// State before moving in
        /// </summary>
        public Int32 State { get { return state; } set { state = value; } }

        /// <summary>
        /// Output of movment
        /// </summary>
        public Int32 Output { get { return output; } set { output = value; } }
        /// <summary>
        /// Event that occured
        /// </summary>
        public FsaEvents What { get { return what; } set { what = value; } }
        /// <summary>
        /// Output that was produced in last move
        /// </summary>
        public Int32 PreviousOutput { get { return previousOutput; } set { previousOutput = value; } }

        /// <summary>
        /// Gets or sets the automaton that raised the event..
        /// </summary>
        /// <value>The automaton.</value>
        public EventedAutomaton Automaton { get { return automaton; } set { automaton = value; } }
    }
}
