namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Members take implicit values 0 to 4. Inserting one renumbers those after it.
    /// </summary>
    public enum Mode
    {
        Zakaz,
        ZakazTree,
        Chart,
        Table,
        DocPlanes
    }
}
