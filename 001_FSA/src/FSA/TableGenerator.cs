/*
 * Builds an int lookup table indexed by input code. Every slot starts as EmptyTransition, then
 * entries of Transitions and then of HashTransitions overwrite their slots, so a HashTransitions
 * entry wins over a Transitions entry for the same code. For example, with Size 128,
 * EmptyTransition 6 and Transitions {91: 1}, slot 91 holds 1 and the other 127 slots hold 6.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace FSA
{

    
    public class TableGenerator
    {
        //----- Properties stuff
        private int size =  128;

        private Dictionary<int, int> transitions = new Dictionary<int, int>();
        private Hashtable hashTransitions = new Hashtable();
        
        
        private int emptyTransition;
        //end Properties stuff

        public int [] GenerateTable()
        {
            var table = new int[size];

            setRange(table, 0, size, emptyTransition);

            foreach(var transition in transitions)
            {
                // Keys outside [0, Size) throw, while values are stored unchecked. A null
                // Transitions or HashTransitions makes the loops below fail.
                if (transition.Key<0 || transition.Key>=size)
                {
                    throw new ArgumentOutOfRangeException("", "The key must fit in the possible input range");
                }
                
                table[transition.Key] = transition.Value;
            }
            int key;
            int val;
            foreach(DictionaryEntry hashTransition in hashTransitions)
            {
                // Hashtable entries are reduced to ints by GetHashCode. For boxed int keys and
                // values this is the int itself.
                key = hashTransition.Key.GetHashCode();
                val = hashTransition.Value.GetHashCode();

                if (key < 0 || key >= size)
                {
                    throw new ArgumentOutOfRangeException("", "The key must fit in the possible input range");
                }

                table[key] = val;
            }
            return table;
        }

        private static void setRange(int [] table, int start, int end, int value)
        {
            for(int i=start;i<end;i++)
                table[i] = value;
        }

        //-------------- Properties
        public int Size { get => size; set 
            {
                // Both bounds are inclusive, so a Size of 127 is accepted.
                if(value<127 || value >256)
                    throw new ArgumentOutOfRangeException("value", "The size of a table must be in range [127,256].");
                size = value;
            } 
        }

        public int EmptyTransition 
        { 
            get => emptyTransition; 
            set => emptyTransition = value; 
        }

        public Dictionary<int, int> Transitions { get => transitions; set => transitions = value; }
        public Hashtable HashTransitions { get => hashTransitions; set => hashTransitions = value; }
    }
}
