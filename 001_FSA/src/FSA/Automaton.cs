/*
 * Declares types shared by the automata code: an enum of event kinds, two structs holding table
 * arrays, and generic interfaces for reading input and writing results.
 */
namespace FSA
{
    public enum FsaEvents
    {
        StateLeaved,
        StateEntered,
        OutputChanged,
        NothingHappened
    }

    public struct MooreTables
    {
        public int [,] Q;
        public int [] R;
    }

    public struct MealyTables
    {
        public int[,,] Q;
    }

    public interface IAutomataReader<T>
    {
        bool Read(out T x);
        void FinishedReading();
    }

    public interface IAutomataWriter<T>
    {
        void Write(T data);
        void FinishedWriting();
    }
}
