/*
 * Holds a reference to an object in another part and resolves it lazily: it finds the part by id,
 * then the chapter by name, then loads the object by id, and caches the result in obj. Each of the
 * three key setters clears that cache, so after any key changes, the next GetObject or _Object
 * call repeats the lookup with the new keys.
 */
using System;

namespace Calculation.Database
{
    /// <summary>
    /// Reference to an object in another part, found by part id, chapter name and object id.
    /// </summary>
    public class RefToObject
    {
        public string Text;
        ObjectBase obj;
        int part = 0;
        string chapter = "";
        Guid objectId = Guid.Empty;

        public RefToObject(int part, string chapter, Guid objectId)
        {
            PartId = part;
            Chapter = chapter;
            // The keys go through the property setters, which clear a cache that is still empty at
            // this point.
            _RefToObjectObjectId = objectId;
        }

        /// <summary>
        /// The loaded object is cached; a failed lookup caches null, so the next call tries again.
        /// </summary>
        public ObjectBase GetObject()
        {
            // A cached object skips the lookup, even if the part or chapter has changed since it
            // was loaded.
            if (obj != null)
                return obj;

            ObjectBase result = null;
            Part objPart = Part.FindPart(PartId);
            if (objPart != null)
            {
                BaseChapter objChapter = objPart.FindChapter(Chapter);
                // The loaded value is cast with as, so an object that is not an ObjectBase leaves
                // result null, just like a missing part or chapter.
                if (objChapter != null)
                    result = objChapter.LoadObject(objectId, true, ObjectType.Normal) as ObjectBase;
            }

            obj = result;
            return result;
        }

        public ObjectBase _Object
        {
            get
            {
                // Reading the property triggers the lookup only while nothing is cached, and
                // returns null if the lookup fails.
                if (obj == null)
                    GetObject();
                return obj;
            }
        }
        public int PartId
        {
            get
            {
                return part;
            }
            set
            {
                part = value;
                // Clearing the cache makes the next read resolve the object again under the new
                // part id.
                obj = null;
            }
        }
        public string Chapter
        {
            get
            {
                return chapter;
            }
            set
            {
                chapter = value;
                obj = null;
            }
        }

        public Guid _RefToObjectObjectId
        {
            get
            {
                return objectId;
            }
            set
            {
                objectId = value;
                obj = null;
            }
        }

    }
}
