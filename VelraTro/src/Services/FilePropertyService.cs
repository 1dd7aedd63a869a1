/*
 * Serves file-path property operations for remote callers by unwrapping the FilePathProperty from
 * the RemoteObject and delegating to it. Connector must be set before CreateClone is called,
 * because CreateClone saves the property after the clone is made.
 */
using System;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using CalculationServer.Service;

namespace CalculationServer.Services
{
    class FilePropertyService : ServerService, IFilePropertyService
    {
        private LocalConnector connector;

        public LocalConnector Connector { get => connector;
            set => connector = value; }

        public string CreateClone(RemoteObject property, int parentId)
        {
            
            // The as cast gives null when the wrapped object is not a FilePathProperty.
            FilePathProperty fp = property.Object as FilePathProperty;
           var path = fp.CreateCloneServer();
            // The property is saved through the connector only after the clone is created, and the
            // clone's path is then returned.
            Connector.SaveProperty(fp);
            return path;
        }

        public byte[] LoadFile(RemoteObject property, int parentId)
        {
            FilePathProperty fp = property.Object as FilePathProperty;
            return fp.LoadFile(parentId);           
        }

        public void SaveFile(byte[] stream,RemoteObject property, int parentId)
        {
            FilePathProperty fp = property.Object as FilePathProperty; 
            fp.SaveFile(stream, parentId);
        }


    }
}
