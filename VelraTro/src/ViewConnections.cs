/*
 * Shows the server's open connections in a grid and lets the user close one. Each refresh clears
 * the grid and adds a row per ServerConnector entry with its GUID and the caption of the connected
 * user, storing the GUID in the row's Tag. Closing reads that Tag from the selected row, closes
 * the connection and refreshes. The list also refreshes when the control becomes visible or the
 * update button is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Forms;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Dialogs;

namespace CalculationServer
{
    internal partial class ViewConnections : UserControl
    {
        public ViewConnections()
        {
            InitializeComponent();
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            CloseConnection();
            UpdateUsers();
        }

        private void CloseConnection()
        {
            // Relies on exactly one selected row, which UpdateControls ensures by enabling the
            // close button only in that case.
            ServerConnector.Instance.CloseConnector((Guid)Grid.SelectedRows[0].Tag);
        }

        private void bUpdate_Click(object sender, EventArgs e)
        {
            UpdateUsers();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                UpdateUsers();
                UpdateControls();
            }

        }

        public void UpdateControls()
        {
            bClose.Enabled = Grid.SelectedRows.Count == 1;
        }

        private void UpdateUsers()
        {
            Grid.Rows.Clear();
            foreach (KeyValuePair<Guid, ConnectorInfo> loc in ServerConnector.Instance.Connectors)
            {
                // The current user is cast to DBObject to show its Caption.
                object[] b = { loc.Key, ((DBObject)loc.Value.Connector.CurrentUser).Caption };
                // Rows.Add returns the new row's index, which is used to fetch the row and tag it
                // with the connection GUID.
                DataGridViewRow r = Grid.Rows[Grid.Rows.Add(b)];
                r.Tag = loc.Key;
            }
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }
    }
}
