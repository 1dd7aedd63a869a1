/*
 * Searches the element chapters for objects whose values contain a given string: it gathers the
 * searchable property templates of each chapter, runs one query per property in parallel and
 * merges the rows into one list.
 */
using Calculation.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Calculation.Controls.Service
{
    public class ObjectIndexFinder
    {
        public ObjectBaseList FindObjects(BaseChapterList chaps, string str)
        {
            List<PropertyTemplate> props = new List<PropertyTemplate>();
            foreach (var chap in chaps)
            {
                ChapterElement el = chap.IChapter as ChapterElement;
                if (el != null)
                {
                    // Only properties with Normal optimization are searched; a chapter with none
                    // falls back to its "Name" property, and one with neither adds nothing.
                    var nprops = el.Properties.FindAll(x => x.OptimizationType == OptimizationType.Normal);
                    if (nprops.Count == 0 && (object)el.Properties["Name"] != null)
                    {
                        nprops.Add(el.Properties["Name"]);
                    }
                    props.AddRange(nprops);
                }
            }

            ObjectBaseList res = new ObjectBaseList();

            System.Threading.Tasks.Parallel.ForEach(props, (prop) =>
            {
                ObjectBaseList list = Query.CreateNormal((string.Format("SELECT * FROM {0} WHERE ParentObjId = ? AND {1} CONTAIN ?",
                    (prop.Chapter as ChapterElement).Type, prop.Name)), new object[] { 0, str }).LoadRows();
                // The lists arrive from parallel tasks, so the shared result is locked; their
                // order follows which query finishes first.
                lock (res)
                {
                    res.AddRange(list);
                }
            });

            return res;
        }
    }
}
