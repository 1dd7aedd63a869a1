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
      // A remote connector is served through its Local connector's helper.
      if (connector is RemoteConnector) res = ((connector as RemoteConnector).Local as LocalConnectorBase).LC;

      return res;
    }

    #endregion
  }
}
