using Calculation.Database;
using Calculation.Database.Interfaces;

namespace CalculationServer
{
  public class LocalConnectorBuilder: ILocalConnectorBuilder 
  {
    #region ILocalConnectorBuilder Members

    /// <summary>
    /// Returns null for any connector that is neither of the two known kinds.
    /// </summary>
    public ILocalConnectorHelper GetHelper(IDatabaseConnector connector)
    {
      LocalConnectorHelper res = null;
      if (connector is LocalConnectorBase) res = (connector as LocalConnectorBase).LC;
      // A remote connector is served through its Local connector's helper; a client without one gets a helper without a connector (descriptions only, as in Load).
      if (connector is RemoteConnector) res = ((connector as RemoteConnector).Local as LocalConnectorBase)?.LC ?? new LocalConnectorHelper(null);

      return res;
    }

    #endregion
  }
}
