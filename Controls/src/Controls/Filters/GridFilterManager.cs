/*
 * Keeps a lazily created, shared registry of grid filters grouped by ChapterType. Init rebuilds
 * the groups from the script types in the active part's filter-script chapter: it creates each one
 * that implements IGridFilter and gives those that are also IDatabaseScript the database
 * connector. AddFilter adds filters built in code to the same groups. GetFilters merges the
 * general group (empty key) with the chapter's own group, keeps the filters that accept the
 * chapter, sorts them by caption, and puts a new EmptyGridFilter first.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Database.Interfaces;

namespace Calculation.Controls.Filters
{
    public class GridFilterManager
    {
        private static GridFilterManager instance;
        public static GridFilterManager Instance
        {
            get
            {
                // Created on first access, so the scripts are read from whatever Part.ActivePart
                // is at that moment.
                if (instance == null)
                    instance = new GridFilterManager();

                return instance;
            }
        }

        private Dictionary<string, List<IGridFilter>> cache = new Dictionary<string, List<IGridFilter>>();

        public GridFilterManager()
        {
            Init();
        }

        public void Init()
        {
            // Clearing also drops filters added through AddFilter, so calling Init again leaves
            // only the scripted ones.
            cache.Clear();

            List<DataForm> scripts = Calculation.Database.Service.ScriptManager.Instance.GetScriptsTypes(Part.ActivePart.FindChapter(global::Service.GuidHelper.GridFilterScripts), false);

            foreach (DataForm form in scripts)
            {
                string dll;
                Type type = form.CreateFormType(out dll, false);

                // Scripts whose type cannot be created are skipped without error.
                if (type == null) continue;

                // Needs a public parameterless constructor; types that do not implement
                // IGridFilter become null through 'as' and are skipped.
                IGridFilter filter = Activator.CreateInstance(type) as IGridFilter;

                if (filter != null)
                {
                    if (filter is IDatabaseScript) ((IDatabaseScript)filter).Connector = DatabaseHelper.Connector;
                    string chapterType = filter.ChapterType;

                    // Nothing removes duplicates, so adding the same filter twice lists it twice.
                    if (!cache.ContainsKey(chapterType))
                    {
                        cache[chapterType] = new List<IGridFilter>();
                    }

                    cache[chapterType].Add(filter);
                }
            }
        }

        public void AddFilter(IGridFilter filter)
        {
            string chapterType = filter.ChapterType;

            if (!cache.ContainsKey(chapterType))
            {
                cache[chapterType] = new List<IGridFilter>();
            }

            cache[chapterType].Add(filter);
        }

        public List<IGridFilter> GetFilters(string chapter)
        {            
            List<IGridFilter> retval = new List<IGridFilter>();

            // General filters under the empty key are included for every chapter, including an
            // empty one.
            if (cache.ContainsKey(string.Empty)) retval.AddRange(cache[string.Empty]);

            // The empty-chapter check stops the general group from being added a second time.
            if (chapter != string.Empty && cache.ContainsKey(chapter))
            {
                retval.AddRange(cache[chapter]);
            }

            List<IGridFilter> result = new List<IGridFilter>();

            foreach (IGridFilter filter in retval)
            {
                if (filter.CanShowInChapter(chapter))
                {
                    result.Add(filter);
                }
            }
            // Uses culture-sensitive string comparison of captions.
            result.Sort((IGridFilter x, IGridFilter y) => x.Caption.CompareTo(y.Caption));
            // Inserted after sorting so the catch-all always stays first; e.g. captions B and A
            // give [EmptyGridFilter, A, B].
            result.Insert(0, new EmptyGridFilter());
            return result;
        }
    }
}
