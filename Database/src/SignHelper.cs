/*
 * Reads and creates signatures of documents stored as rows in the active part's signs chapter.
 * GetSigns and GetSignData collect the signature rows linked to a document row through
 * DocumentHelper and turn them into Sign values. Each Sign is marked with whether its sign time is
 * later than the document's changed time. CreateSign adds a new row to the same chapter and saves
 * it. Instance creates one shared helper on first access.
 */
using System.Collections.Generic;
using Calculation.Interfaces;

namespace Calculation.Database
{
    /// <summary>
    ///     Помощник для работы с подписями
    /// </summary>
    public class SignHelper
    {
        private static SignHelper instance;

        public SignHelper()
        {
 
        }
 
        public static SignHelper Instance
        {
            get
            {
                // The shared helper is created on the first read of Instance and reused after
                // that.
                if (instance == null)
                    instance = new SignHelper();
                return instance;
            }
        }

        /// <summary>
        ///     Получает список подписей заданного объекта
        /// </summary>
        public List<Sign> GetSigns(ObjectBase signedObj, bool onlyLast)
        {
            // The list starts empty, so a signed object that is not a Row yields no signatures at
            // all.
            ObjectBaseList objectsForSearch = new ObjectBaseList();
            BaseChapter signsChapter = Part.ActivePart.FindChapter(global::Service.GuidHelper.Signs);
            DocumentHelper docHelper = new DocumentHelper();
            // Only rows are searched; any other object gives an empty list.
            if (signedObj is Row)
                objectsForSearch = docHelper.GetDocumentRows((Row)signedObj, signsChapter);

            List<Sign> resultSigns = new List<Sign>();

            // With onlyLast, only the newest row per signature field id is kept. For example, two
            // rows for field 7 signed at 10:00 and 11:00 leave just the 11:00 row.
            if (onlyLast)
            {
                Dictionary<int, SignRow> selectedSignRows = new Dictionary<int, SignRow>();
                foreach (ObjectBase obj in objectsForSearch)
                {
                    SignRow signObj = obj as SignRow;
                    // In this mode, rows with no signed field are dropped, because the field id is
                    // the dictionary key. The other branch keeps them.
                    if (signObj != null && signObj.SignedGraph != null)
                    {
                        if (selectedSignRows.ContainsKey(signObj.SignedGraph.Id))
                        {
                            // On equal times the first one found wins.
                            if (selectedSignRows[signObj.SignedGraph.Id].SignTime < signObj.SignTime)
                                selectedSignRows[signObj.SignedGraph.Id] = signObj;
                        }
                        else
                            selectedSignRows.Add(signObj.SignedGraph.Id, signObj);

                    }
                }

                // The last Sign argument is true when the signature was made after the document
                // last changed. A signature at 11:00 on a document changed at 10:30 gives true.
                foreach (KeyValuePair<int, SignRow> pair in selectedSignRows)
                    resultSigns.Add(new Sign(pair.Value.SignedGraph, pair.Value.Signer,
                            pair.Value.SignTime, (pair.Value.SignTime > signedObj.ChangedTime)));

            }
            else
            {
                foreach (ObjectBase obj in objectsForSearch)
                {
                    SignRow signObj = obj as SignRow;
                    if (signObj != null)
                        resultSigns.Add(new Sign(signObj.SignedGraph, signObj.Signer,
                            signObj.SignTime, (signObj.SignTime > signedObj.ChangedTime)));

                }
            }

            return resultSigns;
        }

        /// <summary>
        /// Returns one piece of the newest signature in the first field found with the given name,
        /// or the Sign itself for other data types, or null if none.
        /// </summary>
        public object GetSignData(ObjectBase signedObj, string signGraphName, SignDataType typeData)
        {
            ObjectBaseList objectsForSearch = new ObjectBaseList();
            BaseChapter signsChapter = Part.ActivePart.FindChapter(global::Service.GuidHelper.Signs);
            DocumentHelper docHelper = new DocumentHelper();
            if (signedObj is Row)
                objectsForSearch = docHelper.GetDocumentRows((Row)signedObj, signsChapter);

            Sign signResult = null;

            // The value -1 means that no field with the requested name has been met yet.
            int signGraphId = -1;
            SignRow signObjResult = null;

            foreach (ObjectBase obj in objectsForSearch)
            {
                SignRow signObj = obj as SignRow;
                if (signObj != null && signObj.SignedGraph != null)
                {
                    SignGraphRow graph = signObj.SignedGraph as SignGraphRow;
                    if (graph == null)
                        continue;
                    bool update = false;
                    // The field id is fixed by the first matching name, so later fields sharing
                    // that name are ignored.
                    if (signGraphId == -1)
                        if(graph.Name == signGraphName)
                        {
                            update = true;
                            signGraphId = graph.Id;
                        }
                    // A row counts once its field matches the chosen id, and it replaces the
                    // current pick only if its time is later. For example, rows for fields A(id 3,
                    // 09:00), B(id 5), A(id 3, 12:00), asked for A, end with the 12:00 row.
                    if ((update || signGraphId == graph.Id) &&
                            (signObjResult == null || signObjResult.SignTime < signObj.SignTime))
                        signObjResult = signObj;
                }
            }

            // When no row matched, signResult stays null and the method returns null.
            if (signObjResult != null)
            {
                signResult = new Sign(signObjResult.SignedGraph, signObjResult.Signer,
                        signObjResult.SignTime, (signObjResult.SignTime > signedObj.ChangedTime));
                switch (typeData)
                {
                    case SignDataType.GraphName:
                        return (signResult.SignedGraph as SignGraphRow).Name;
                    case SignDataType.SignerName:
                        // Signer is used through dynamic, so its runtime type must provide
                        // SignCaption. Otherwise the runtime binder throws.
                        return ((dynamic)signResult.Signer).SignCaption;
                    case SignDataType.SignerPosition:
                        return ((dynamic)signResult.Signer).Job;
                    case SignDataType.SignDataTime:
                        return signResult.Time.ToString();
                    case SignDataType.SignImage:
                        return ((dynamic)signResult.Signer).GetSignImage();
                }
            }

            // A typeData value not handled in the switch falls through, and the whole Sign is
            // returned.
            return signResult;
        }

        /// <summary>
        /// Creates and saves a new signature of the document in the given field by the given
        /// signer.
        /// </summary>
        public ObjectBase CreateSign(ObjectBase document, ObjectBase graph, ObjectBase signer)
        {
            BaseChapter signsChapter = Part.ActivePart.FindChapter(global::Service.GuidHelper.Signs);
            // The casts use as, so a graph or signer that is not a Row is stored as null.
            ObjectBase signObj = signsChapter.CreateObject();
            SignRow signRow = signObj as SignRow;
            if (signRow != null)
            {
                signRow.SignedObj = document;
                signRow.SignedGraph = graph as Row;
                signRow.Signer = signer as Row;
            }

            // The new row is saved before it is returned.
            signRow.Save(false);

            return signRow;
        }
    }
}
