/*
 * Chapter element holding mail rows: Instance finds the "Mails" chapter of the active part, Users
 * finds its "Users" chapter, and GetDataType declares MailRow as the row type for this chapter.
 * Both lookups return null when no part is active or the chapter found has another type.
 */
using System;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Calculation.Service;

namespace Mail.Plugin.Server
{
    public class MailChapter : ChapterElement, IType
    {
        public MailChapter() { }
        public MailChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption) { }

        public static MailChapter Instance
        {
            get
            {
                if (Part.ActivePart != null)
                    return Part.ActivePart.FindChapter("Mails") as MailChapter;
                else
                    return null;
            }
        }

        /// <summary>
        /// Typed as ChapterElement, since the users chapter is not a MailChapter.
        /// </summary>
        public static ChapterElement Users
        {
            get
            {
                if (Part.ActivePart != null)
                    return Part.ActivePart.FindChapter("Users") as ChapterElement;
                else
                    return null;
            }
        }

        int IType.TypeId
        {
            get
            {
                return 9501;
            }
        }

        public override void InitNew()
        {
            base.InitNew();
         }

        public override System.Type GetDataType()
        {
            return typeof(Mail.Plugin.Server.MailRow);
        }
    }
}
