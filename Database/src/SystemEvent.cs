/*
 * Records a system event as a saved row in one of three chapters, picked by the result kind. The
 * row gets the linked document, the text, the current user's caption, the local creation time, the
 * machine name and the operating-system user name before it is saved.
 */
using System;

namespace Calculation.Database
{
    public class SystemEvent
    {
        /// <summary>
        /// Writes an event row into the chapter that matches the result kind (an event without a
        /// result goes with the successful ones).
        /// </summary>
        public static void CreateEvent(Row obj,string text, SystemEventResult eventType = SystemEventResult.Ok)
        {
            Row ev = null;
            switch(eventType)
            {
                case SystemEventResult.None:
                case SystemEventResult.Ok:
                    ev = Part.GetChapter("SystemEvent_Ok").CreateObject() as Row;
                    break;
                case SystemEventResult.Error:
                    ev = Part.GetChapter("SystemEvent_Error").CreateObject() as Row;
                    break;
                case SystemEventResult.Warning:
                    ev = Part.GetChapter("SystemEvent_Warning").CreateObject() as Row;
                    break;
            }
            ev.Document = obj;
            ((dynamic)ev).Text = text;
            ((dynamic)ev).UserName = User.CurrentUser.UserCaption;
            ev.CreationTime = DateTime.Now;
            ((dynamic)ev).ComputerName = System.Environment.MachineName;
            ((dynamic)ev).WindowsName = System.Environment.UserName;
            ev.Save(false);
        }
    }
}
