/*
 * A closed set of console messages: an error or info text, or an integer progress value. Code
 * receiving a ConsoleEntry can type-test for these three cases.
 */
namespace CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting
{
    public class ConsoleEntry
    {
        /// <summary>
        /// Being private, this constructor can only be called from within ConsoleEntry, so only its
        /// nested classes can derive from it.
        /// </summary>
        private ConsoleEntry()
        {
        }

        public class Error : ConsoleEntry
        {
            public string Message { get; }

            public Error(string message)
            {
                Message = message;
            }
        }
        public class Info : ConsoleEntry
        {
            public string Message { get; }

            public Info(string message)
            {
                Message = message;
            }
        }
        public class Progress : ConsoleEntry
        {
            public int Value { get; }

            public Progress(int value)
            {
                Value = value;
            }
        }
    }
}
