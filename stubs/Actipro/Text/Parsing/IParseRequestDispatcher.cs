// Stand-in for ActiproSoftware.Text.Parsing.IParseRequestDispatcher (Actipro SyntaxEditor): runs parse requests.
using System;

namespace ActiproSoftware.Text.Parsing
{
    public interface IParseRequestDispatcher : IDisposable
    {
    }
}
