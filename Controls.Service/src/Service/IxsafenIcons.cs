/*
 * Exposes a fixed set of icons as static properties, each backed by its own private static field.
 * On first access a getter calls ImageHelper.LoadImage with this type and a resource path under
 * Calculation.Controls.Service.Resources, and stores the result in its field. On that and every
 * later access it returns what CloneImage gives for the cached image, not the field itself. The
 * fields are written only inside their own getters and are never reset, so a loaded image stays
 * cached for the life of the process. The getters do not depend on one another, and they can be
 * read in any order.
 */
using Calculation.Controls.Service;

namespace Service
{
    /// <summary>
    /// Изображения иконок, хранимые в dll. Изображения возвращаются как копии
    /// Чтобы использовать их в меню, всплывающая подсказка их не уничтожает.
    /// Чтобы не возникала путаница, предназначенные для меню иконки должны быть Clone'нуты
    /// </summary>
    public class IxsafenIcons
    {
        /// <summary>
        /// The null check runs on every read, so if LoadImage ever returns null, the next read
        /// simply tries the load again.
        /// </summary>
        public static System.Drawing.Image Refresh16
        {
            get
            {
                if (refresh16 == null)
                    refresh16 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.refresh16.png");
                return refresh16.CloneImage();
            }
        }
        private static System.Drawing.Image refresh16;
        /// <summary>
        /// Caches in calculatedProperty, which has no 16 suffix. When adding an icon, give it a new
        /// field: two getters sharing one field would both return whichever image was loaded first.
        /// </summary>
        public static System.Drawing.Image CalculatedProperty16
        {
            get
            {
                if (calculatedProperty == null)
                    calculatedProperty = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.calculator.png");
                return calculatedProperty.CloneImage();
            }
        }
        private static System.Drawing.Image calculatedProperty;

        /// <summary>
        /// The resource path is a plain string that the compiler never checks, so a wrong path is
        /// noticed only when the property is first read.
        /// </summary>
        public static System.Drawing.Image NewVersion16
        {
            get
            {
                if (newVersion16 == null)
                    newVersion16 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.gear_new16.png");
                return newVersion16.CloneImage();
            }
        }
        private static System.Drawing.Image newVersion16;
        /// <summary>
        /// Save16, Add16 and Delete16 all follow the same pattern, and each field is named after
        /// its file (save16, add16 and delete16).
        /// </summary>
        public static System.Drawing.Image Save16
        {
            get
            {
                if (save16 == null)
                    save16 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.save16.png");
                return save16.CloneImage();
            }
        }
        private static System.Drawing.Image save16;
        public static System.Drawing.Image Add16
        {
            get
            {
                if (add16 == null)
                    add16 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.add16.png");
                return add16.CloneImage();
            }
        }
        private static System.Drawing.Image add16;
        public static System.Drawing.Image Delete16
        {
            get
            {
                if (delete16 == null)
                    delete16 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.delete16.png");                
                return delete16.CloneImage();
            }
        }
        private static System.Drawing.Image delete16;
        /// <summary>
        /// Remove16 and MarkDeleted both load remove16.png, but into separate fields. That file can
        /// therefore be loaded twice, and each property keeps its own cached image.
        /// </summary>
        public static System.Drawing.Image Remove16
        {
            get
            {
                if (remove16 == null)
                    remove16 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.remove16.png");

                return remove16.CloneImage();
            }
        }
        private static System.Drawing.Image remove16;
        /// <summary>
        /// The property, field and file names differ here (FilterImage, filterImage,
        /// GridSetup.png), so searching by file name will not lead to this property.
        /// </summary>
        public static System.Drawing.Image FilterImage
        {
            get
            {
                if(filterImage == null)
                    filterImage = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.GridSetup.png");
                return filterImage.CloneImage();
            }
        }
        private static System.Drawing.Image filterImage;
        /// <summary>
        /// ActualVersion, CloneVersion and BaseVersion load the green, yellow and blue cube images
        /// respectively, each into its own field.
        /// </summary>
        public static System.Drawing.Image ActualVersion
        {
            get
            {
                if (actualVersion == null)
                    actualVersion = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.cube_green.png");
                return actualVersion.CloneImage();
            }
        }
        private static System.Drawing.Image actualVersion;
        /// <summary>
        /// The cache field is nonActualVersion, not a field named after the property. Keep that
        /// pairing when editing this getter.
        /// </summary>
        public static System.Drawing.Image CloneVersion
        {
            get
            {
                if (nonActualVersion == null)
                    nonActualVersion = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.cube_yellow.png");
                return nonActualVersion.CloneImage();
            }
        }
        private static System.Drawing.Image nonActualVersion;
        /// <summary>
        /// The field is called fixedImage because fixed is a C# keyword, and a field with that name
        /// would need the @ prefix.
        /// </summary>
        public static System.Drawing.Image Fixed
        {
            get
            {
                if (fixedImage == null)
                    fixedImage = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.anchor.png");
                return fixedImage.CloneImage();
            }
        }
        private static System.Drawing.Image fixedImage;
        /// <summary>
        /// Loads cube_blue.png into baseVersion and follows the same load-once pattern as the other
        /// two cube icons.
        /// </summary>
        public static System.Drawing.Image BaseVersion
        {
            get
            {
                if (baseVersion == null)
                    baseVersion = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.cube_blue.png");
                return baseVersion.CloneImage();
            }
        }
        private static System.Drawing.Image baseVersion;
        /// <summary>
        /// HaveParentObject and HaveParentObjectThis load the green and blue pawn images, into
        /// haveParentObj and haveParentObj1 respectively.
        /// </summary>
        public static System.Drawing.Image HaveParentObject
        {
            get
            {
                if (haveParentObj == null)
                    haveParentObj = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.pawn_glass_green.png");
                return haveParentObj.CloneImage();
            }
        }
        private static System.Drawing.Image haveParentObj;
        /// <summary>
        /// haveParentObj1 is declared after HaveParent. Static fields without initializers can be
        /// declared anywhere in the class, so that order has no effect.
        /// </summary>
        public static System.Drawing.Image HaveParentObjectThis
        {
            get
            {
                if (haveParentObj1 == null)
                    haveParentObj1 = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.pawn_glass_blue.png");
                return haveParentObj1.CloneImage();
            }
        }
        /// <summary>
        /// Caches star_green.png in haveParent, which is separate from the two pawn fields despite
        /// the similar names.
        /// </summary>
        public static System.Drawing.Image HaveParent
        {
            get
            {
                if (haveParent == null)
                    haveParent = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.star_green.png");
                return haveParent.CloneImage();
            }
        }
        private static System.Drawing.Image haveParent;
        private static System.Drawing.Image haveParentObj1;
        /// <summary>
        /// Goes through the same load, cache and CloneImage path as every other icon. The path
        /// refers to empty16.png.
        /// </summary>
        public static System.Drawing.Image EmptyImage
        {
            get
            {
                if (emptyImage == null)
                    emptyImage = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.empty16.png");
                return emptyImage.CloneImage();
            }
        }
        private static System.Drawing.Image emptyImage;
        /// <summary>
        /// Locked and Replaced cache lock16.png and element_replace16.png in the fields locked and
        /// replaced.
        /// </summary>
        public static System.Drawing.Image Locked
        {
            get
            {
                if (locked == null)
                    locked = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.lock16.png");
                return locked.CloneImage();
            }
        }
        private static System.Drawing.Image locked;
        public static System.Drawing.Image Replaced
        {
            get
            {
                if (replaced == null)
                    replaced = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.element_replace16.png");
                return replaced.CloneImage();
            }
        }
        private static System.Drawing.Image replaced;
        /// <summary>
        /// From here on, the backing fields are declared together at the end of the class rather
        /// than next to their getters.
        /// </summary>
        public static System.Drawing.Image Imported
        {
            get
            {
                if (imported == null)
                    imported = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.imported16.png");
                return imported.CloneImage();
            }
        }
        /// <summary>
        /// Caches element_copy.png in the field hasprotype, whose spelling must be kept as declared
        /// when the getter is edited.
        /// </summary>
        public static System.Drawing.Image HasPrototype
        {
            get
            {
                if (hasprotype == null)
                    hasprotype = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.element_copy.png");
                return hasprotype.CloneImage();
            }
        }
        /// <summary>
        /// ImportNew loads import3.png and ImportChanged loads import2.png. The digits in the file
        /// names do not follow the order of the properties.
        /// </summary>
        public static System.Drawing.Image ImportNew
        {
            get
            {
                if (importedNew == null)
                    importedNew = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.import3.png");
                return importedNew.CloneImage();
            }
        }
        public static System.Drawing.Image ImportChanged
        {
            get
            {
                if (importedChanged == null)
                    importedChanged = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.import2.png");
                return importedChanged.CloneImage();
            }
        }
        /// <summary>
        /// Reads the same file as Remove16, but through markDeleted, so the two properties never
        /// share a cached image.
        /// </summary>
        public static System.Drawing.Image MarkDeleted
        {
            get
            {
                if (markDeleted == null)
                    markDeleted = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.remove16.png");
                return markDeleted.CloneImage();
            }
        }
        /// <summary>
        /// ActiveMainSubstitute, ActiveNonMainSubstitute and MainSubstitute load
        /// component_green.png, component_yellow.png and component.png.
        /// </summary>
        public static System.Drawing.Image ActiveMainSubstitute
        {
            get
            {
                if (activeSubstitute == null)
                    activeSubstitute = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.component_green.png");
                return activeSubstitute.CloneImage();
            }
        }
        /// <summary>
        /// Caches lightbulb16.png in objectHidded.
        /// </summary>
        public static System.Drawing.Image ObjectHidded
        {
            get
            {
                if (objectHidded == null)
                    objectHidded = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.lightbulb16.png");
                return objectHidded.CloneImage();
            }
        }
        /// <summary>
        /// DocCommited and DocNonCommited load the green and yellow ball images into docCommited
        /// and docNonCommited.
        /// </summary>
        public static System.Drawing.Image DocCommited
        {
            get
            {
                if (docCommited == null)
                    docCommited = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.ball_green.png");
                return docCommited.CloneImage();
            }
        }
        /// <summary>
        /// Caches attach.png in attach.
        /// </summary>
        public static System.Drawing.Image Attach
        {
            get
            {
                if (attach == null)
                    attach = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.attach.png");
                return attach.CloneImage();
            }
        }
        public static System.Drawing.Image DocNonCommited
        {
            get
            {
                if (docNonCommited == null)
                    docNonCommited = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.ball_yellow.png");
                return docNonCommited.CloneImage();
            }
        }

        /// <summary>
        /// Caches box-16.png in subGroup. Unlike most 16-pixel names here, this file name has a
        /// hyphen before the 16.
        /// </summary>
        public static System.Drawing.Image SubstituteGroup
        {
            get
            {
                if (subGroup == null)
                    subGroup = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.box-16.png");
                return subGroup.CloneImage();
            }
        }

        /// <summary>
        /// The cache field is nonActiveSubstitute, even though the property name contains
        /// ActiveNonMain.
        /// </summary>
        public static System.Drawing.Image ActiveNonMainSubstitute
        {
            get
            {
                if (nonActiveSubstitute == null)
                    nonActiveSubstitute = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.component_yellow.png");
                return nonActiveSubstitute.CloneImage();
            }
        }

        /// <summary>
        /// Caches component.png in mainSubstitute.
        /// </summary>
        public static System.Drawing.Image MainSubstitute
        {
            get
            {
                if (mainSubstitute == null)
                    mainSubstitute = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.component.png");
                return mainSubstitute.CloneImage();
            }
        }

        /// <summary>
        /// Part and Plugin cache Part.png and plugin.png in the fields part and plugin.
        /// </summary>
        public static System.Drawing.Image Part
        {
            get
            {
                if (part == null)
                    part = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.Part.png");
                return part.CloneImage();
            }
        }

        public static System.Drawing.Image Plugin
        {
            get
            {
                if (plugin == null)
                    plugin = ImageHelper.LoadImage(typeof(IxsafenIcons), "Calculation.Controls.Service.Resources.plugin.png");
                return plugin.CloneImage();
            }
        }

        /// <summary>
        /// These fifteen fields back the getters from Imported through Plugin, one field for each
        /// getter, in the same order as the getters appear.
        /// </summary>
        private static System.Drawing.Image imported;
        private static System.Drawing.Image hasprotype;
        private static System.Drawing.Image importedNew;
        private static System.Drawing.Image importedChanged;
        private static System.Drawing.Image markDeleted;
        private static System.Drawing.Image activeSubstitute;
        private static System.Drawing.Image objectHidded;
        private static System.Drawing.Image docCommited;
        private static System.Drawing.Image attach;
        private static System.Drawing.Image docNonCommited;
        private static System.Drawing.Image subGroup;
        private static System.Drawing.Image nonActiveSubstitute;
        private static System.Drawing.Image mainSubstitute;
        private static System.Drawing.Image part;
        private static System.Drawing.Image plugin;
    }
}
