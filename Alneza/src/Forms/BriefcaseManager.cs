/*
 * Keeps one shared, in-memory list of database objects and refreshes the briefcase window whenever
 * objects are added. Objects are added one at a time or as a list. A non-user object whose
 * ObjectId is already in the list is skipped, while a User object is always appended. Import can
 * first ask the user for confirmation and then hands the file path to ObjectsIEManager.
 */
using Calculation.Controls.Service;
using Calculation.Database;
using Service;

namespace Calculation.Forms
{
    /// <summary>
    /// Работа со своим портфелем объектов.
    /// </summary>
    public class BriefcaseManager : IBriefcaseManager
    {
        /// <summary>
        /// Единственный экземпляр менеджера BriefcaseForm.
        /// </summary>
        private static BriefcaseManager instance = null;
        /// <summary>
        /// Единственный экземпляр менеджера BriefcaseForm.
        /// </summary>
        public static BriefcaseManager Instance
        {
            get
            {
                // Created on first access; every later call returns the same manager, so all
                // callers share one objs list.
                if (instance == null)
                    instance = new BriefcaseManager();
                return instance;
            }
        }

        public void Import(string path, bool ask)
        {
            bool import = true;
            // With ask false the import runs without a prompt; with ask true any answer other than
            // Yes cancels it.
            if(ask)
               if (IxsafenMessage.ShowQuestion("Импортировать данные?") != MessageResult.Yes)
                import=false;
            if (import)
            {
                ObjectsIEManager manager = new ObjectsIEManager();
                manager.Import(path);
            }
        }

        /// <summary>
        /// Список объектов.
        /// </summary>
        DBObjectList objs = new DBObjectList();

        /// <summary>
        /// Returns the field itself, so changes made through this property change the briefcase
        /// directly.
        /// </summary>
        internal DBObjectList Objs
        {
            get { return objs; }
        }

        /// <summary>
        /// Добавить объект.
        /// </summary>
        /// <param name="obj">Добавляемый объект.</param>
        public void Add(DBObject obj)
        {
            // User objects bypass the ObjectId duplicate check, so adding the same user twice
            // gives two entries.
            if (obj is User)
            {
                objs.Add(obj);
                Update();
            }
            else
            {
                if(objs.FindByObjectId(obj.ObjectId)==null)
                {
                    objs.Add(obj);
                    Update();
                }
            }
        }

        public void AddWithChilds(Row row)
        {

        }


        /// <summary>
        /// Добавить объекты.
        /// </summary>
        /// <param name="list">Добавляемые обьекты.</param>
        public void Add(DBObjectList list)
        {
            foreach (DBObject obj in list)
            {
                if (obj is User)
                {
                    objs.Add(obj);
                }
                else
                {
                    if (objs.FindByObjectId(obj.ObjectId) == null)
                    {
                        objs.Add(obj);
                    }
                }
            }
            // The window is refreshed once after the whole list, even when every object was
            // skipped.
            Update();
        }

        /// <summary>
        /// Обновить окно Портфеля.
        /// </summary>
        private void Update()
        {
            if (BriefcaseForm.Instance != null)
            {
                BriefcaseForm.Instance.UpdateForm();
            }
        }
    }
}
