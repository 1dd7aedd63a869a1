using System;
using System.Collections.Generic;



namespace Calculation.Controls.DataGrid.Editor
{
   public class GridEditorServiceProvider:IServiceProvider
    {
      public  Dictionary<Type, Object> Services = new Dictionary<Type, Object>();
        #region IServiceProvider Members

        /// <summary>
        /// A type with no entry in Services returns null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            Object service;
            return Services.TryGetValue(serviceType, out service) ? service : null;
        }

        #endregion
    }
}
