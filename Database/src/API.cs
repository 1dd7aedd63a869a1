/*
 * Static entry point through which database code reaches the application's UI and reporting
 * services: output and logging, event-list entries, document hosting, object creation and
 * selection dialogs, hints and reports. Each method looks its service up through
 * ServiceProvider.GetService at call time. When that service is not registered, the method does
 * nothing or returns null, so the same calls work with or without a UI. The printing methods write
 * their text to LogManager before they look for a UI service, so the log receives it even when no
 * service is present. The string-based selection overloads turn chapter names into a
 * BaseChapterList and then fall through to the list-based overloads.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Calculation.Service;
using Interfaces;
using Service;

namespace Calculation.Database
{
    public class API
    {
        public static DocumentHelper Documents
        {
            get { return docHelper; }
        }

        public static RegistrHelper Registr
        {
            get { return regHelper; }
        }

        /// <summary>
        /// Both helpers are created once, when the type is initialised, and every caller shares
        /// them through Documents and Registr; neither property has a setter, so the instances are
        /// never replaced.
        /// </summary>
        private static DocumentHelper docHelper = new DocumentHelper();
        private static RegistrHelper regHelper = new RegistrHelper();

        /// <summary>
        /// Plain output path: the text is logged with the false flag, then shown in the IOutput
        /// pane if one is registered, and no event-list entry is created.
        /// </summary>
        public static void PrintOutput(string text)
        {
            Calculation.Service.LogManager.Add(text, false);

            IOutput output = ServiceProvider.GetService(typeof(IOutput)) as IOutput;
            if (output != null) output.Print(text);
        }

        /// <summary>
        /// Does nothing unless ApplicationOptions.DebugMode is on, so debug calls can stay in
        /// place. The text is treated as a format string only when values are passed:
        /// PrintOutputDebug("{0} rows", 5) prints "5 rows", while PrintOutputDebug("a {b}") is
        /// printed as it stands instead of throwing FormatException.
        /// </summary>
        public static void PrintOutputDebug(string text, params object[] values)
        {
            if (!ApplicationOptions.DebugMode) return;
            if (values != null && values.Length > 0)
            {
                text = string.Format(text, values);
            }
            Calculation.Service.LogManager.Instance.AddLine(text, true);

            IOutput output = ServiceProvider.GetService(typeof(IOutput)) as IOutput;
            if (output != null) output.Print(text);
        }

        /// <summary>
        /// The log text is the optional prefix, a space, then the message of e.GetException(): with
        /// additionalText "Import" and message "timeout" the line is "Import timeout". The output
        /// pane receives the exception object itself, not this text.
        /// </summary>
        public static void PrintOutput(Exception e, string additionalText = "")
        {
            string txt = "";
            if (additionalText != "") txt += additionalText + " ";
            txt += e.GetException().Message;


            Calculation.Service.LogManager.Add(txt);


            IOutput output = ServiceProvider.GetService(typeof(IOutput)) as IOutput;
            if (output != null) output.Print(e);

            // An error entry also goes to the event list, with its form shown, only when
            // ExceptionHelper.GetException finds a SilentException for e that is not a
            // NotVisibleException; other exceptions reach only the log and the output pane.
            SilentException se = ExceptionHelper.GetException(e, typeof(SilentException)) as SilentException;
            if (se != null && !(se is NotVisibleException))
            {
                IEventsService service = ServiceProvider.GetService(typeof(IEventsService)) as IEventsService;
                if (service != null)
                    service.CreateLogItem(new ImportEvent(txt, EventResult.Error), true);
            }
        }

        public static void ClearOutput()
        {
            IOutput output = ServiceProvider.GetService(typeof(IOutput)) as IOutput;
            if (output != null) output.Clear();
        }

        /// <summary>
        /// group is passed to the events service unchanged, and the service decides which entries
        /// it removes.
        /// </summary>
        public static void ClearEvents(string group)
        {
            IEventsService service = ServiceProvider.GetService(typeof(IEventsService)) as IEventsService;
            if (service != null) service.Clear(group);
        }

        public static void PrintError(string text, string group = "", object tag = null)
        {
            PrintOutput(text, EventResult.Error, group, tag);
        }

        public static void PrintWarning(string text, string group = "", object tag = null)
        {
            PrintOutput(text, EventResult.Warning, group, tag);
        }

        public static void PrintMessage(string text, string group = "", object tag = null)
        {
            PrintOutput(text, EventResult.Success, group, tag);
        }

        /// <summary>
        /// Shared by PrintError, PrintWarning and PrintMessage, which differ only in the
        /// EventResult they pass.
        /// </summary>
        public static void PrintOutput(string text, EventResult res, string group, object tag = null)
        {
            // A cloneable tag is stored as its clone, so later changes the caller makes to its own
            // object do not alter the recorded event; any other tag is stored by reference.
            if (tag is ICloneable)
            {
                tag = (tag as ICloneable).Clone();
            }

            PrintOutput(new ImportEvent(text, res, group, tag));
        }


        public static void PrintOutput(ImportEvent item)
        {
            PrintOutput(item, false);
        }

        public static void AddDocument(object control)
        {
            var service = ServiceProvider.GetService(typeof(IDockHost)) as IDockHost;
            if (service != null) service.AddDocument(control);
        }

        /// <summary>
        /// Returns whatever the IDockHost1 host returns for obj, or null when no host is
        /// registered; OpenCard uses the same host but has no result.
        /// </summary>
        public static object Open(DBObject obj)
        {
            IDockHost1 host = ServiceProvider.GetService(typeof(IDockHost1)) as IDockHost1;
            if (host != null) return host.Open(obj);

            return null;
        }

        public static void OpenCard(DBObject obj)
        {
            IDockHost1 host = ServiceProvider.GetService(typeof(IDockHost1)) as IDockHost1;
            if (host != null) host.OpenCard(obj);
        }
        
        /// <summary>
        /// Every event's text is logged. The event list is updated only when
        /// ApplicationOptions.ShowUI is set and an IEventsService is registered. showForm is passed
        /// on to CreateLogItem, and the one-argument overload passes false.
        /// </summary>
        public static void PrintOutput(ImportEvent item, bool showForm)
        {
            Calculation.Service.LogManager.Add(item.Text);

            if (!ApplicationOptions.ShowUI) return;

            IEventsService service = ServiceProvider.GetService(typeof(IEventsService)) as IEventsService;
            if (service != null) service.CreateLogItem(item, showForm);
        }

        public static double Sum(ObjectBaseList objs, string propertyName)
        {
            double res = 0;
            foreach (var obj in objs)
            {
                if (obj is Row)
                {
                    res += Convert.ToDouble((obj as Row)[propertyName]);
                }
            }

            return res;
        }

        /// <summary>
        /// Sums the same way as Sum but divides by objs.Count, which counts every item, Row or not:
        /// two Rows holding 4 and 6 plus one other item give 10 / 3. An empty list gives 0 / 0,
        /// which is NaN for double.
        /// </summary>
        public static double Avg(ObjectBaseList objs, string propertyName)
        {
            double res = 0;
            foreach (var obj in objs)
            {
                if (obj is Row)
                {
                    res += Convert.ToDouble((obj as Row)[propertyName]);
                }
            }

            return res / objs.Count;
        }

        public static ObjectBase CreateObject(ObjectBase obj, bool save = false, bool checkout = false)
        {
            ICreateObjectService iCreate = ServiceProvider.GetService(typeof(ICreateObjectService)) as ICreateObjectService;
            return iCreate?.CreateObject(obj, save, checkout);
        }

        public static ObjectBase CreateObject(BaseChapter chap, bool checkOut)
        {
            ICreateObjectService iCreate = ServiceProvider.GetService(typeof(ICreateObjectService)) as ICreateObjectService;
            return iCreate?.CreateObject(chap, checkOut);
        }

        public static ObjectBase SelectObject(ObjectBaseList objs, string dialogCaption = "")
        {
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObject(objs, dialogCaption);
        }

        public static ObjectBaseList SelectObjects(ObjectBaseList objs, string dialogCaption = "")
        {
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObjects(objs, dialogCaption, false);
        }

        /// <summary>
        /// Offers the child rows of the links and leaves out links whose ChildRow is null, so an
        /// empty or all-null LinkList hands the service an empty list.
        /// </summary>
        public static ObjectBase SelectObject(LinkList links, string dialogCaption = "")
        {
            ObjectBaseList list = new ObjectBaseList();
            foreach (Link link in links)
            {
                if (link.ChildRow != null) list.Add(link.ChildRow);
            }

            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;

            return iSelect?.SelectObject(list, dialogCaption);
        }

        public static ObjectBaseList SelectObjects(BaseChapter chapter, string dialogCaption = "", bool inOrder = false)
        {
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObjects(chapter, dialogCaption, inOrder);
        }

        public static ObjectBaseList SelectObjects(BaseChapterList chapters, string dialogCaption = "")
        {
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObjects(chapters, dialogCaption, false);
        }

        /// <summary>
        /// The shorter string overloads fill the missing chapter names with null and end in the
        /// four-name overload.
        /// </summary>
        public static ObjectBaseList SelectObjects(string chapter, string dialogCaption = "")
        {
            return SelectObjects(chapter, null, dialogCaption);
        }

        public static ObjectBaseList SelectObjects(string chapter, string chapter1, string dialogCaption = "")
        {
            return SelectObjects(chapter, chapter1, null, dialogCaption);
        }

        public static ObjectBaseList SelectObjects(string chapter, string chapter1, string chapter2, string dialogCaption = "")
        {
            return SelectObjects(chapter, chapter1, chapter2, null, dialogCaption);
        }

        /// <summary>
        /// Each non-null name is resolved with Part.GetChapter and kept, in argument order, only if
        /// a chapter is found, so nulls and unknown names drop out without an error. If no name
        /// resolves, the BaseChapterList overload receives an empty list.
        /// </summary>
        public static ObjectBaseList SelectObjects(string chapter, string chapter1, string chapter2, string chapter3, string dialogCaption = "")
        {
            BaseChapterList list = new BaseChapterList();
            if (chapter != null)
            {
                BaseChapter chap = Part.GetChapter(chapter);
                if (chap != null) list.Add(chap);
            }
            if (chapter1 != null)
            {
                BaseChapter chap = Part.GetChapter(chapter1);
                if (chap != null) list.Add(chap);
            }
            if (chapter2 != null)
            {
                BaseChapter chap = Part.GetChapter(chapter2);
                if (chap != null) list.Add(chap);
            }
            if (chapter3 != null)
            {
                BaseChapter chap = Part.GetChapter(chapter3);
                if (chap != null) list.Add(chap);
            }

            return SelectObjects(list, dialogCaption);
        }


        public static ObjectBase SelectObject(BaseChapter chapter, bool selectVersion = false, string dialogCaption = "")
        {
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObject(chapter, selectVersion, dialogCaption);
        }

        public static ObjectBase SelectObject(BaseChapterList chapters, bool selectVersion = false, string dialogCaption = "")
        {
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObject(chapters, selectVersion, dialogCaption);
        }

        public static ObjectBase SelectObject(string chapter, bool selectVersion = false, string dialogCaption = "")
        {
            return SelectObject(chapter, null, selectVersion, dialogCaption);
        }

        public static ObjectBase SelectObject(string chapter, string chapter1, bool selectVersion = false, string dialogCaption = "")
        {
            return SelectObject(chapter, chapter1, null, selectVersion, dialogCaption);
        }

        public static ObjectBase SelectObject(string chapter, string chapter1, string chapter2, bool selectVersion = false, string dialogCaption = "")
        {
            return SelectObject(chapter, chapter1, chapter2, null, selectVersion, dialogCaption);
        }

        /// <summary>
        /// Resolves the names exactly as the four-name SelectObjects overload does, then forwards
        /// selectVersion to the BaseChapterList overload.
        /// </summary>
        public static ObjectBase SelectObject(string chapter, string chapter1, string chapter2, string chapter3, bool selectVersion = false, string dialogCaption = "")
        {
            BaseChapterList list = new BaseChapterList();
            if (chapter != null)
            {
                BaseChapter chap = Part.GetChapter(chapter);
                if (chap != null) list.Add(chap);
            }
            if (chapter1 != null)
            {
                BaseChapter chap = Part.GetChapter(chapter1);
                if (chap != null) list.Add(chap);
            }
            if (chapter2 != null)
            {
                BaseChapter chap = Part.GetChapter(chapter2);
                if (chap != null) list.Add(chap);
            }
            if (chapter3 != null)
            {
                BaseChapter chap = Part.GetChapter(chapter3);
                if (chap != null) list.Add(chap);
            }

            return SelectObject(list, selectVersion, dialogCaption);
        }

        public static ObjectBase SelectObject(BaseChapter chapter, bool showAdd, out bool retry, string dialogCaption = "")
        {
            // retry must be assigned before the call because the null-conditional call may not
            // run; with no ISelectObjectService the method returns null and retry stays false.
            retry = false;
            ISelectObjectService iSelect = ServiceProvider.GetService(typeof(ISelectObjectService)) as ISelectObjectService;
            return iSelect?.SelectObject(chapter, showAdd, out retry, dialogCaption);
        }

        public static void SetHint(string text)
        {
            IHintService hint = ServiceProvider.GetService(typeof(IHintService)) as IHintService;
            if (hint != null) hint.SetHint(text);
        }

        public static IReport GetReport(string name)
        {
            IReportManager service = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            if (service != null) return service.GetReport(name);
            return null;
        }

        public static Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, string[] templates, params object[] commontags)
        {
            IReportManager service = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            if (service != null) return service.CreateComplect(caption, null, objects, templates, commontags);
            return null;
        }

        public static Document CreateComplect(List<IReport> reports)
        {
            IReportManager service = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            if (service != null) return service.CreateComplect(reports);
            return null;
        }

        public static Document CreateComplect(string caption, string[] captions, ObjectBaseList objects, List<object[]> tags, string[] templates, bool inThread = false, bool open = true)
        {
            IReportManager service = ServiceProvider.GetService(typeof(IReportManager)) as IReportManager;
            if (service != null) return service.CreateComplect(caption, null, objects, tags, templates, inThread, open);
            return null;
        }

        /// <summary>
        /// Returns null when no report manager is registered or it finds no report by that name.
        /// MainObject, Objects and Tags are assigned before Execute so the run sees them, and
        /// Document is read only after it.
        /// </summary>
        public static Document CreateReport(string templateName, ObjectBase obj, Dictionary<string, DBObjectList> objects, params object[] tags)
        {
            IReport rep = GetReport(templateName);
            if (rep != null)
            {
                rep.MainObject = obj;
                rep.Objects = objects;
                rep.Tags = tags;
                rep.Execute();
                return rep.Document;
            }
            return null;
        }
    }
}
