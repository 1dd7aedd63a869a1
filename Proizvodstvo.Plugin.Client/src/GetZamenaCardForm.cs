using Proizvodstvo.Plugin.Client.Import;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// The 1C request of the replacement cards of an order: the objects dialog opened on the order's code.
    /// </summary>
    public class GetZamenaCardForm : GetObjectsDataForm
    {
        public GetZamenaCardForm(string code)
        {
            Text = "Карты замены из 1С";
            Code = code;
        }
    }
}
