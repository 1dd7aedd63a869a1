using System;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;
using Service;

namespace Calculation
{
    /// <summary>
    /// The client session: opens a part of the connected database and closes the session on exit.
    /// </summary>
    public static class AlnezaClient
    {
        /// <summary>
        /// Opens the part with the given Id; an Id no part has leaves the active part as it is.
        /// </summary>
        public static void OpenPart(int partId)
        {
            Part part = DataSchema.Instance.Parts.FindById(partId) as Part;
            if (part == null)
                return;
            MainForm form = ServiceManager.Instance.MainForm as MainForm;
            if (ApplicationOptions.ShowUI && form != null && form.PartsForm != null)
            {
                form.PartsForm.SelectedPart = part;
                form.PartsForm.OpenPart(part);
            }
            else
            {
                part.Load();
                DataSchema.Instance.ActivePart = part;
            }
        }

        /// <summary>
        /// Closes the plugins, the controls library and the connection to the server.
        /// </summary>
        public static void Close()
        {
            Program.Closed = true;
            foreach (IPlugin plugin in MainForm.Plugins)
            {
                IClosePlugin closePlugin = plugin as IClosePlugin;
                if (closePlugin != null)
                    closePlugin.ClosePlugin();
            }
            global::Controls.ControlsRegister.Close();
            ClientRemote.Unregister();
            if (DatabaseHelper.Connector != null && DatabaseHelper.Connector.Connected)
                DatabaseHelper.Connector.Disconnect();
        }
    }
}
