/*
 * Collects row saves per object type into batches and hands each batch to the LocalConnector in
 * one call. BeginBatchSaveRow opens an empty SaveRowsData under the type key, and callers fetch it
 * with GetData and fill in commands, parameters and row entries. EndBatchSaveRow passes the batch
 * to connector.EndBatchSave when it holds row entries and then removes the key. IsBatchSaveRow
 * reports whether a batch is open for a type, and batch deletes are accepted but do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Calculation.Service;
using CalculationServer.Service;

namespace CalculationServer.Services
{
    internal class BatchSaveService : ServerService,IBatchSaveService
    {
        private LocalConnector connector;
        private Dictionary<String, SaveRowsData> dataDict = new Dictionary<String, SaveRowsData>();


        public BatchSaveService(LocalConnector connector)
        {
            this.connector = connector;
        }

        public bool IsBatchSaveRow(String type)
        {
            return dataDict.ContainsKey(type);
        }

        internal Dictionary<String, SaveRowsData> Data { get => dataDict; set => dataDict = value; }

        public bool BeginBatchSaveRow(String type)
        {
            // Replaces any open batch for the type, so data gathered since an earlier Begin is
            // discarded without being saved.
            dataDict[type] = new SaveRowsData();
            return true;

        }

        public SaveRowsData GetData(string type)
        {
            // Returns null when no batch is open for the type.
            if (dataDict.ContainsKey(type))
                return dataDict[type];
            else
                return null;
        }


        public bool EndBatchSaveRow(String type)
        {
            var data = GetData(type);
            // Only SaveRowDatas decides whether anything is sent, so a batch that holds commands
            // but no row entries is dropped; the entry is removed either way.
            if (data.SaveRowDatas.Count > 0)
            {
                connector.EndBatchSave(data);
            }
            dataDict.Remove(type);
            return true;
        }

        /// <summary>
        /// Delete batching has no effect here; both calls just report success.
        /// </summary>
        public bool BeginBatchDeleteObject(String type) { return true; }
        public bool EndBatchDeleteObject(String type) { return true; }

    }

    /// <summary>
    /// One batch of SQL commands with their parameters and the objects being saved, keyed by an
    /// int; Next links further batches into a chain.
    /// </summary>
    internal class SaveRowsData
    {
        private SaveRowsData next = null;
        private List<string> commands = new List<string>();
        private List<DbParameter> parameters = new List<DbParameter>();
        private Dictionary<int, SaveRowData> saveRowDatas = new Dictionary<int, SaveRowData>();

        public List<DbParameter> Parameters { get => parameters; set => parameters = value; }
        public List<string> Commands { get => commands; set => commands = value; }
        public Dictionary<Int32, SaveRowData> SaveRowDatas { get => saveRowDatas; set => saveRowDatas = value; }
        internal SaveRowsData Next { get => next; set => next = value; }

        public SaveRowsData GetLast()
        {
            var n = this;

            // Walks the Next links to the tail; a single batch returns itself.
            while (n.Next != null)
            {
                n = n.Next;
            }

            return n;
        }
    }

    /// <summary>
    /// Per-row entry of a batch: the object being saved and three flags carried with it to
    /// EndBatchSave.
    /// </summary>
    internal class SaveRowData
    {

        private ObjectBase obj;
        private bool check;
        private bool isNew;
        private Boolean autoLoad;
       
       
        public ObjectBase Object { get => obj; set => obj = value; }
        public bool Check { get => check; set => check = value; }
        public bool IsNew { get => isNew; set => isNew = value; }
        public bool AutoLoad { get => autoLoad; set => autoLoad = value; }
    }
}
