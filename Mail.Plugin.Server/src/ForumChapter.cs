/*
 * Chapter element for forum entries: the static Instance looks up the "Forum" chapter of the
 * active part, and GetDataType tells the framework that rows of this chapter are ForumRow objects,
 * each carrying a forum message body.
 */
using System;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;

namespace Mail.Plugin.Server
{
    public class ForumChapter : ChapterElement, IType
    {
        public ForumChapter() { }
        public ForumChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption) { }

       public static ForumChapter Instance
        {
            get 
            {
                // Null when no part is active, and also when "Forum" is missing or is not a
                // ForumChapter, because of the as cast.
                if (Part.ActivePart != null)
                    return Part.ActivePart.FindChapter("Forum") as ForumChapter;
                else
                    return null;
            }
        }

        int IType.TypeId
        {
            get
            {
                return 9503;
            }
        }

        public override void InitNew()
        {
            base.InitNew();
         }

        public override System.Type GetDataType()
        {
            return typeof(Mail.Plugin.Server.ForumRow);
        }
    }
}
