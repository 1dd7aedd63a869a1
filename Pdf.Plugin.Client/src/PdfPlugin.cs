/*
 * Implements IPlugin and ICommandManager explicitly, so members are reachable only through those
 * interfaces; it exposes no options, initialization does nothing, and every command method returns
 * false.
 */
using Calculation.Interfaces;
using System;

namespace Pdf.Plugin
{
    public class PdfPlugin : IPlugin, ICommandManager
    {
        #region IPlugin Members
        string IPlugin.PluginName => "Плагин связи с Word";
        object IPlugin.OptionsObject => null;
        Type IPlugin.OptionsType => null;
        void IPlugin.InitPlugin()
        {
        }
        #endregion

        #region ICommandManager Members

        /// <summary>
        /// The sender is ignored, so no command is ever handled here.
        /// </summary>
        bool ICommandManager.Execute(ICommand sender)
        {
            return false;
        }


        bool ICommandManager.Status(ICommand sender)
        {
            return false;
        }

        bool ICommandManager.CanShowInContextMenu(ICommand sender)
        {
            return false;
        }
        #endregion

    }
}
