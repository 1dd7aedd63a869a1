using System;
using System.Collections.Generic;
using Calculation.Controls;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;

namespace Calculation
{
    /// <summary>
    /// The client's service manager: finds the tool windows and documents in the dock of the main
    /// window.
    /// </summary>
    public class ClientServiceManager : ServiceManager
    {
        public override IxsafenToolWindow GetApplication(Type t)
        {
            foreach (IxsafenToolWindow w in AllWindows)
                if (w.GetType() == t)
                    return w;
            return null;
        }

        public override List<IxsafenToolWindow> AllWindows
        {
            get
            {
                List<IxsafenToolWindow> list = new List<IxsafenToolWindow>();
                foreach (DockPanel panel in MainForm.dockManager.Panels)
                {
                    // A closed panel has let its window go.
                    IxsafenDockPanel p = panel as IxsafenDockPanel;
                    if (p != null && p.IxsafenToolWindow != null)
                        list.Add(p.IxsafenToolWindow);
                }
                return list;
            }
        }

        public override List<IxsafenToolWindow> AllDocumentWindows
        {
            get { return AllWindows.FindAll(x => x.DockPanel.IsMdiDocument); }
        }

        public override IxsafenToolWindow ActiveDocumentWindow
        {
            get
            {
                BaseDocument document = MainForm.documentManager.View.ActiveDocument;
                if (document == null)
                    return null;
                IxsafenDockPanel p = document.Control as IxsafenDockPanel;
                return p != null ? p.IxsafenToolWindow : null;
            }
        }

        public override void ActivateDocument(IxsafenToolWindow window)
        {
            MainForm.documentManager.View.ActivateDocument(window.DockPanel);
        }

        public override IxsafenToolWindow ActiveWindow
        {
            get
            {
                IxsafenDockPanel p = MainForm.dockManager.ActivePanel as IxsafenDockPanel;
                if (p != null && p.IxsafenToolWindow != null)
                    return p.IxsafenToolWindow;
                return ActiveDocumentWindow;
            }
        }
    }
}
