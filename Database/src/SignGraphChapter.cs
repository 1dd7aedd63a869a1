/*
 * Defines the chapter of signature graph rows. It sets its type, caption, product id and in-base
 * edit mode on creation, reports SignGraphRow as its data type, and makes sure the SignGraph_Name
 * string property exists when default properties load.
 */
namespace Calculation.Database
{

    public class SignGraphChapter : ChapterElement, Calculation.Interfaces.IType, IUpdatableChapter
    {

        public SignGraphChapter() : base()
        {
        }

        public override void InitNew()
        {
            base.InitNew();
            ChapterEditMode = EditMode.InBase;
            Type = "SignGraphs";
            Caption = "Графы для подписей";
            ProductId = global::Service.GuidHelper.SignGraphs;
        }

        public override System.Type GetDataType()
        {
            return typeof(SignGraphRow);
        }

        int global::Calculation.Interfaces.IType.TypeId
        {
            get
            {
                return 4034;
            }
        }

        public override bool LoadDefaultProperties()
        {
            // Adds the property only when it is missing, so repeated loads do not duplicate it,
            // and then lets the base class load the rest.
            if (Properties["SignGraph_Name"] == null)
            {
                PropertyTemplate prop = new PropertyTemplate("SignGraph_Name", "Имя графы для подписи");
                prop.Type = PropertyType.String;
                Properties.Add(prop);
            }

            return base.LoadDefaultProperties();
        }

        public void Update()
        {
        }
    }

}
