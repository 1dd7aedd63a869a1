/*
 * Word-linking plugin for the host with no options type or object and an empty InitPlugin; every
 * command manager query returns false.
 */
using System;
using Calculation.Interfaces;

namespace Word.Plugin
{
    public class WordPlugin : IPlugin, ICommandManager
    {
        string IPlugin.PluginName => "Плагин связи с Word";

        object IPlugin.OptionsObject => null;

        Type IPlugin.OptionsType => null;

        void IPlugin.InitPlugin()
        {
        }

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
    }
}
