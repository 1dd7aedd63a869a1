namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    using Calculation.Controls;

    public partial class WorkerTabelTree : ObjectLinkTree
    {
    }
}
