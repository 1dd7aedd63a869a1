// Stand-in for ActiproSoftware.Text.Parsing.AmbientParseRequestDispatcherProvider (Actipro SyntaxEditor):
// the dispatcher shared by all documents of the application.
namespace ActiproSoftware.Text.Parsing
{
    public static class AmbientParseRequestDispatcherProvider
    {
        private static IParseRequestDispatcher dispatcher;

        public static IParseRequestDispatcher Dispatcher
        {
            get { return dispatcher; }
            set { dispatcher = value; }
        }
    }
}
