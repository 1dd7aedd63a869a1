// Stand-in for ActiproSoftware.Text.Parsing.Implementation.ThreadedParseRequestDispatcher (Actipro
// SyntaxEditor): parses on a worker thread; the stand-in has no parser, so there is nothing to run or stop.
namespace ActiproSoftware.Text.Parsing.Implementation
{
    public class ThreadedParseRequestDispatcher : IParseRequestDispatcher
    {
        public void Dispose()
        {
        }
    }
}
