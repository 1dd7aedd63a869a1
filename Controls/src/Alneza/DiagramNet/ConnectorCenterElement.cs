/*
 * Connector placed at a node's center. It creates its ConnectorCenterController on first request,
 * and because that field is not serialized it is rebuilt after loading; that controller draws no
 * selection mark.
 */
using System;
using System.Drawing.Drawing2D;

namespace Alneza.DiagramNet
{
  [Serializable]
  public class ConnectorCenterElement : ConnectorElement, IControllable
  {
    [NonSerialized]
    private ConnectorCenterController controller;

    public ConnectorCenterElement(NodeElement parent) :
      base(parent)
    {
    }

    #region IControllable Members

    IController IControllable.GetController()
    {
      if (controller == null)
        controller = new ConnectorCenterController(this);
      return controller;
    }

    #endregion
  }
}
