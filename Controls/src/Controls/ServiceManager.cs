/*
 * Gives the main form shared helpers: a static Instance slot that this class never assigns, the
 * main form reference, a list of window types, and pass-throughs to ServiceProvider for looking up
 * and registering services. The window-related members are virtual and here return null or do
 * nothing, so a derived class supplies their real behavior.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Service;
using DevExpress.XtraLayout;
using Calculation.Database;
using Calculation.Database.Service;


namespace Calculation.Controls
{
    /// <summary>
    /// Представляет дополнительные функции(методы) для главной формы
    /// </summary>
    public class ServiceManager
    {
        public static ServiceManager Instance;

        BaseForm mainForm;
        public BaseForm MainForm
        { set { mainForm = value; } get { return mainForm; } }
        private List<System.Type> windowsTypes = new List<System.Type>();
        /// <summary>
        /// Reads MessagesService.Instance on each access instead of storing it.
        /// </summary>
        public MessagesService MessagesService { get => MessagesService.Instance; }
        public T GetService<T>(T serviceType)
        {
            return ServiceProvider.GetService<T>();
        }

        public object GetService(Type serviceType)
        {
            return ServiceProvider.GetService(serviceType);
        }

        public void AddService(Type serviceType, object service)
        {
            ServiceProvider.AddService(serviceType, service);
        }
        public List<Type> WindowsTypes
        {
            get { return windowsTypes; }
            set { windowsTypes = value; }
        }
        public Part ActivePart
        {
            get
            {
                // Returns null when no DataSchema instance exists, so callers must handle a null
                // part.
                if (DataSchema.Instance == null)
                    return null;
                return DataSchema.Instance.ActivePart;
            }
        }

        /// <summary>
        /// The base version finds no window for any type and returns null. The virtual members
        /// below likewise return null or do nothing unless overridden.
        /// </summary>
        public virtual IxsafenToolWindow GetApplication(Type t)
        {
            return null;
        }

        public virtual List<IxsafenToolWindow> AllWindows
        {
            get { return null; }
        }

        public virtual List<IxsafenToolWindow> AllDocumentWindows
        {
            get { return null; }
        }

        public virtual IxsafenToolWindow ActiveDocumentWindow
        {
            get
            {
                return null;
            }
        }

        public virtual void ActivateDocument(IxsafenToolWindow window)
        {
        }

        public virtual IxsafenToolWindow ActiveWindow
        {
            get
            {
                return null;
            }
        }
    }
}
