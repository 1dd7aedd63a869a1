/*
 * Loads and saves a schedule's stored data as named binary properties on Row: virtual rows and
 * virtual operation times are serialized and compressed, while options are written without
 * compression. LoadOperTimes merges stored times into the operations of orders already present in
 * zakazsDict. SetChildCounts recursively totals product quantities per batch into a
 * caller-supplied dictionary. Dispose clears the cached collections and drops references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PartNamespace2;
using Calculation.Database;
using Proizvodstvo.Plugin.Server;
using Service;
using System.Data;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {

        /// <summary>
        /// Walks the "Izdelie" links of a product depth-first, picks one batch row for each child
        /// product and adds that child's total quantity to countDictPartias under the batch's id.
        /// Quantities multiply down the tree: with parentCount 2 and a link Kolvo of 3 the child
        /// counts 6, and that child's own children get 6 times their Kolvo.
        /// </summary>
        private void SetChildCounts(Row izdelie, PIzdPartia partia, Dictionary<Guid, int> countDictPartias, int parentCount)
        {
            foreach (Link link in izdelie.OwnLinks.FindChapterLinks("Izdelie"))
            {
                Row linkIzdelie = link.ChildRow as Row;

                int count = (int)((dynamic)link).Kolvo;
                ObjectBaseList izdPartias = linkIzdelie.OwnLinks.FindChapterLinks("IzdPartia").ToObjectsList();

                Row izdPartia1 = null;
                Row izdPartia2 = null;

                // When GetPartia returns a non-empty id, the batch with that id is taken directly;
                // if no batch has it, nothing is counted for this child, but recursion still goes
                // on below it.
                Guid id = SD.PSchedule.GetPartia(linkIzdelie.ObjectId);
                if (id == Guid.Empty)
                {
                    // Selection order: a batch whose SubZakaz equals the given partia's wins at
                    // once; otherwise the first batch with a null SubZakaz is used; otherwise the
                    // first batch of any kind.
                    foreach (Row testPartia in izdPartias)
                    {
                        if (((dynamic)testPartia).SubZakaz == partia.SubZakaz)
                        {
                            izdPartia2 = testPartia;
                            break;
                        }

                        //Приоритетность вложенных партий
                        if (((dynamic)testPartia).SubZakaz == null && izdPartia1 == null)
                            izdPartia1 = testPartia;
                    }

                    if (izdPartia2 == null)
                    {
                        izdPartia2 = izdPartia1;

                        if (izdPartia2 == null)
                        {
                            izdPartia2 = izdPartias.FirstOrDefault() as Row;
                        }

                    }
                }
               else izdPartia2 = izdPartias.FirstOrDefault(x => x.ObjectId == id) as Row;

                int currentCount = count * parentCount;

                if (izdPartia2 != null)
                {
                    // A batch reached through several paths in the tree has its quantities summed
                    // rather than overwritten.
                    if (!countDictPartias.ContainsKey(izdPartia2.ObjectId))
                    {
                        countDictPartias[izdPartia2.ObjectId] = currentCount;
                    }
                    else
                    {
                        countDictPartias[izdPartia2.ObjectId] += currentCount;
                    }
                }

                // currentCount, not count, is passed down so each deeper level receives the
                // cumulative product.
                SetChildCounts(linkIzdelie, partia, countDictPartias, currentCount);
            }

        }
        /// <summary>
        /// Reads the "VirtualRows" property, decompresses its bytes, deserializes them into an
        /// ObjectBaseList and registers each row through AddVirtualRow. If the property is absent,
        /// the current virtual rows are left untouched.
        /// </summary>
        public void LoadVirtualRows()
        {
            BinaryProperty property = DatabaseHelper.Connector.LoadProperty(Row, "VirtualRows", ObjectType.Empty) as BinaryProperty;
            if (property != null)
            {
                IxsafenStream stream = new IxsafenStream(property.DataValue);

                stream = new IxsafenStream(Compress.DecompressStream(stream));
                ObjectBaseList list = new ObjectBaseList();
                // Both collections are cleared only once a stored property exists, so the loaded
                // rows replace the current ones instead of being added to them.
                operRowsVirtual.Clear();
                operRowsVirtualDict.Clear();
                list = SerializeHelper.Load(stream, typeof(ObjectBaseList)) as ObjectBaseList;
                foreach (Row item in list)
                {
                    AddVirtualRow(item);
                }
            }
        }
        /// <summary>
        /// The inverse of LoadVirtualRows: serializes operRowsVirtual, compresses the result and
        /// stores it under the same property name on Row.
        /// </summary>
        public void SaveVirtualRows()
        {
            IxsafenStream stream = new IxsafenStream();
            SerializeHelper.Save(stream, operRowsVirtual);
            BinaryProperty property = new BinaryProperty();
            property.Name = "VirtualRows";
            property.Parent = Row;

            property.DataValue = Compress.CompressStream(stream);
            DatabaseHelper.Connector.SaveProperty(property);
        }
        /// <summary>
        /// SO is replaced with a new instance on both paths; it is filled from the stored bytes
        /// when the property exists and otherwise keeps its defaults.
        /// </summary>
        public void LoadOptions()
        {
            BinaryProperty property = DatabaseHelper.Connector.LoadProperty(Row, "ShedulerOptions", ObjectType.Empty) as BinaryProperty;
            if (property != null)
            {
                IxsafenStream info = new IxsafenStream(property.DataValue);
                SerializationReader sr = SerializationReader.GetReader(info);

                SO = new Shedule.ShedulerOptions();

                sr.ReadObject(SO);
            }
            else
            {
                SO = new Shedule.ShedulerOptions();
            }
        }
        /// <summary>
        /// Stored under "ShedulerOptions" without compression, which matches how LoadOptions reads
        /// it back.
        /// </summary>
        private void SaveOptions()
        {
            SerializationWriter sw = SerializationWriter.GetWriter(100);
            sw.WriteRemotableObject(SO);

            BinaryProperty property = new BinaryProperty();
            property.Name = "ShedulerOptions";
            property.Parent = Row;
            property.DataValue = sw.GetStream();
            DatabaseHelper.Connector.SaveProperty(property);
        }
        /// <summary>
        /// Each stored time row is matched to an order by ParentObjId and then to that order's
        /// operation by ParentLinkId.
        /// </summary>
        public void LoadOperTimes()
        {
            // Any failure while loading times is passed on to the caller.
            try
            {
                BinaryProperty property = DatabaseHelper.Connector.LoadProperty(Row, "VirtualOperTimes", ObjectType.Empty) as BinaryProperty;
                if (property != null)
                {
                    IxsafenStream stream = new IxsafenStream(property.DataValue);
                    stream = new IxsafenStream(Compress.DecompressStream(stream));

                    ObjectBaseList list = new ObjectBaseList();
                    list = SerializeHelper.Load(stream, typeof(ObjectBaseList)) as ObjectBaseList;

                    foreach (Row opertime in list)
                    {
                        PZakaz zakaz = zakazsDict.ContainsKey(opertime.ParentObjId) ? zakazsDict[opertime.ParentObjId] : null;
                        if (zakaz != null)
                        {
                            // A row is added only when both the order and the operation exist and
                            // the operation holds no time with the same ObjectId, so loading again
                            // does not duplicate times.
                            bool add = true;
                            POper oper = zakaz.opers.ContainsKey(opertime.ParentLinkId) ? zakaz.opers[opertime.ParentLinkId] : null;
                            if (oper != null)
                            {
                                POperTime fpot = oper.OperTimes.Find(x => x.Row.ObjectId == opertime.ObjectId);
                                if (fpot != null)
                                {
                                    add = false;
                                }
                            }
                            else
                            {
                                add = false;
                            }
                            if (add)
                            {
                                // An added row is marked new, placed in the order's content,
                                // wrapped in a POperTime tracked in virtualOperTimes, attached to
                                // the operation, and joined to the operation row by a virtual
                                // link.
                                opertime.IsNew = true;
                                zakaz.ContentObjectRow.AddAllRows(opertime, false, true);

                                opertime.IsNew = true;
                                POperTime pot = new POperTime(opertime);
                                virtualOperTimes[opertime.ObjectId] = pot;
                                oper.AddOperTime(pot, false, true);

                                Link l = Link.CreateVirtualLink(oper.Row, opertime, false);
                                oper.Row.AddLink(l);
                            }

                        }
                    }

                    // The whole deserialized list is passed on here, including rows skipped above.
                    SD.LoadOperTimes(list);
                }
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// operRows is the only collection checked for null before it is cleared; SD and
        /// ContentObjectRow are set to null, so later calls that use them would fail.
        /// </summary>
        public void Dispose()
        {
            DocPlaneRows.Clear();
            DocPlanes.Clear();
            SD = null;
            docizdelia.Clear();
            ContentObjectRow = null;
            prioritetDict.Clear();
            izdPartiaDict.Clear();
            countDict.Clear();
            countDict1.Clear();
            zakazsDict.Clear();
            virtualOperTimes.Clear();
            if (operRows != null)
            {
                operRows.Clear();
            }

            operRowsVirtual.Clear();
            operRowsVirtualDict.Clear();


        }
    }
}
