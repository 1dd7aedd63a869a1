using System;
using System.Collections.Generic;
using Service;
using Zyan.Communication;
using Calculation.Service;

namespace CalculationServer
{
    /// <summary>
    /// класс использующийся для добавления и получения служб на сервере VelraTro.
    /// </summary>
    public class ServerServices
    {
        private LocalConnector connector;
        /// <summary>
        /// The host is static and shared by every session's ServerServices. It must be set before
        /// services are registered remotely.
        /// </summary>
        private static ZyanComponentHost host = null;
        private Dictionary<Type, object> services = new Dictionary<Type, object>();

        public ServerServices(LocalConnector connector)
        {
            this.connector = connector;
        }


        /// <summary>
        /// Получить службу по типу.
        /// </summary>
        /// <param name="serviceType">Тип службы.</param>
        /// <returns>Служба.</returns>
        public object GetService(Type serviceType)
        {
            if (services.ContainsKey(serviceType))
                return services[serviceType];
            else
                return null;
        }

        private void AddService(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        /// <summary>
        /// Получить службу по обобщенному типу.
        /// </summary>
        /// <typeparam name="T">Тип службы.</typeparam>
        /// <returns>Служба.</returns>
        public T GetService<T>()
        {
            object service = GetService(typeof(T));
            if (service != null)
                return (T)service;
            return default(T);
        }

        
        /// <summary>
        /// Добавить службу с последующей регистрацией в Zyan. Служба автоматически подставляется и запрашивается в LocalConnector.
        /// A: IProject,  T: LocalProject
        /// </summary>
        /// <typeparam name="I">Тип интерфейса службы.</typeparam>
        /// <typeparam name="T">Тип класса службы. Параметры шаблона отличаются из-за особенностей Zyan.</typeparam>
        /// <param name="service">Служба.</param>
        public void AddService<I, T>(object service)
        {
            AddService(typeof(I), service);
            // The name starts with the connection guid, so each session's service gets its own
            // Zyan name and sessions do not clash.
            string serviceName = connector.ConnectionGuid.ToString() + typeof(I).Name;
            try
            {
                // Only MarshalByRefObject services are published, and none are in setup mode. The
                // rest can only be reached inside this process.
                if (!CalculationServerForm.SetupMode && service is MarshalByRefObject)
                {
                    if (Host != null)
                        Host.RegisterComponent<I, T>(serviceName, (T) service);
                }

            }
            catch (Exception ex)
            {
                LogManager.Add(service.GetType().Name);
                LogManager.Add(ex);
            }
        }


        /// <summary>
        /// Registers a service for the whole process under the bare interface name, with no session
        /// prefix. Here a missing host is logged as an error, and it is not skipped quietly.
        /// </summary>
        public static void AddServiceStatic<I, T>(object service)
        {
            ServiceProvider.AddService<I>(service);
            try
            {
                if (!CalculationServerForm.SetupMode && service is MarshalByRefObject)
                {
                    string serviceName = typeof(I).Name;
                    if (Host != null)
                        Host.RegisterComponent<I, T>(serviceName, (T)service);
                    else
                        throw new Exception("Не запущен сервер");
                }
            }
            catch (Exception ex)
            {
                LogManager.Add(service.GetType().Name);
                LogManager.Add(ex);
            }
        }

        public static ZyanComponentHost Host
        {
            get { return host; }
            set { host = value; }
        }
    }
}
