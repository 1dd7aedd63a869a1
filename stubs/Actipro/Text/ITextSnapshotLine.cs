// Stand-in for ActiproSoftware.Text.ITextSnapshotLine (Actipro SyntaxEditor): one line of a snapshot.
namespace ActiproSoftware.Text
{
    public interface ITextSnapshotLine
    {
        string Text { get; }

        int StartOffset { get; }
    }
}
