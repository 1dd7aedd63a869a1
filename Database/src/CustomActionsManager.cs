using System;
using System.Collections.Generic;
using System.Linq;
using ScriptDotNet;

namespace Calculation.Database
{
    /// <summary>
    /// Управление пользовательскими действиями
    /// </summary>
    public class CustomActionsManager
    {
        /// <summary>
        /// Действия, определенные методами
        /// </summary>
        static Dictionary<Guid, List<ICustomAction>> actions = new 
            Dictionary<Guid, List<ICustomAction>>();
        /// <summary>
        /// Действия, определенные скриптом
        /// </summary>
        static Dictionary<Guid, List<ICustomAction>> customactions = new
            Dictionary<Guid, List<ICustomAction>>();
        /// <summary>
        /// Добавить действие
        /// </summary>
        /// <param name="ce">Раздел</param>
        /// <param name="action">Действие</param>
        public static void AddAction(BaseChapter ce, ICustomAction action)
        {
            // Actions added through either overload go into the list for script-defined actions,
            // keyed by the section's product id, and Clear never removes them. The static lists
            // are not locked.
            if (!customactions.ContainsKey(ce.ProductId))
            {
                customactions[ce.ProductId] = new List<ICustomAction>();
            }
            customactions[ce.ProductId].Add(action);
        }
        /// <summary>
        /// Добавить действие
        /// </summary>
        /// <param name="chapterId">Раздел</param>
        /// <param name="action">Действие</param>
        public static void AddAction(Guid chapterId, ICustomAction action)
        {
            if (!customactions.ContainsKey(chapterId))
            {
                customactions[chapterId] = new List<ICustomAction>();
            }
            customactions[chapterId].Add(action);
        }

        /// <summary>
        /// Удалить действия, определенные методами
        /// </summary>
        public static void Clear()
        {
            // Only clears the cached method-defined actions, so the next GetActions collects them
            // again from the section's form script.
            actions.Clear();
        }
        /// <summary>
        /// Получить все действия для раздела
        /// </summary>
        /// <param name="ce">Раздел</param>
        /// <returns>Список действий</returns>
        public static List<ICustomAction> GetActions(BaseChapter ce)
        {
            // A null section gives an empty list, never null. Method-defined actions come first,
            // then script-defined ones.
            List<ICustomAction> res = new List<ICustomAction>();
            if (ce != null)
            {
                if (!actions.ContainsKey(ce.ProductId))
                {
                    // The cache is filled once per product id, and only when the form script
                    // provides a non-null list; otherwise collection is tried again on each call.
                    CollectActions(ce);
                }
                if (actions.ContainsKey(ce.ProductId))
                {
                    res.AddRange(actions[ce.ProductId]);
                }
                if (customactions.ContainsKey(ce.ProductId))
                {
                    res.AddRange(customactions[ce.ProductId]);
                }
            }
            return res;
        }
        /// <summary>
        /// Получить действие
        /// </summary>
        /// <param name="ce">Раздел</param>
        /// <param name="name">Имя действия</param>
        /// <returns>Действие</returns>
        public static ICustomAction GetAction(BaseChapter ce, string name)
        {
            // When several actions share a name, the first one is returned, so a method-defined
            // action wins over a script-defined one.
            List<ICustomAction> actions = GetActions(ce);
            if (actions != null)
                return actions.FirstOrDefault(x => x.Name == name);
            return null;
        }
        /// <summary>
        /// Выполнить действие с объектами
        /// </summary>
        /// <param name="action">Действие</param>
        /// <param name="objects">Объекты</param>
        public static void Execute(ICustomAction action, ObjectBaseList objects)
        {
            action.Execute(objects);
        }
        /// <summary>
        /// Собрать действия
        /// </summary>
        /// <param name="ch">Раздел</param>
        public static void CollectActions(BaseChapter ch)
        {
            // Only ChapterElement sections with a form script that implements ICustomActions
            // contribute actions; the cache keeps the list the script returned, not a copy.
            if (ch is ChapterElement)
            {
                ICustomActions actions = (ch as ChapterElement).ChapterFormScript as ICustomActions;
                if (actions != null)
                {
                    List<ICustomAction> ca = actions.GetActions();
                    if (ca != null)
                    {
                        CustomActionsManager.actions[ch.ProductId] = ca;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Атрибут для задания действия для обработки в форме редактированиея 
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CustomActionAttribute : Attribute
    {
        string caption;
        /// <summary>
        /// Название действия
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="caption">Название действия</param>
        public CustomActionAttribute(string caption)
        {
            this.caption = caption;
        }
    }
    /// <summary>
    /// Действие определенное скриптом
    /// </summary>
    public class ScriptCustomAction : ICustomAction
    {
        /// <summary>
        /// Функция для выполнения действия
        /// </summary>
        /// <param name="objects">Объекты для выполнения действия</param>
        public delegate void ScriptCustomActionExecute(ObjectBaseList objects);
        /// <summary>
        /// Функция для проверки возможности выполнения действия
        /// </summary>
        /// <param name="objects">Объекты для выполнения действия</param>
        /// <returns>Можно ли выполнять действие</returns>
        public delegate bool CanScriptCustomActionExecute(ObjectBaseList objects);
        string caption, name;
        CanScriptCustomActionExecute canExecute;
        ScriptCustomActionExecute execute;
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="name">Имя действия</param>
        /// <param name="caption">Название действия</param>
        /// <param name="execute">Функция для выполнения действия</param>
        /// <param name="canExecute">Функция для проверки возможности выполнения действия</param>
        public ScriptCustomAction(string name, string caption, ScriptCustomActionExecute execute, CanScriptCustomActionExecute canExecute)
        {
            this.name = name;
            this.caption = caption;
            this.execute = execute;
            this.canExecute = canExecute;
        }
        /// <summary>
        /// Можно ли выполнять действие
        /// </summary>
        /// <param name="objects">Объекты для выполнения действия</param>
        /// <returns>Можно ли выполнять действие</returns>
        public bool CanExecute(ObjectBaseList objects)
        {
            // With no check delegate, the action can always be executed.
            if (canExecute != null)
                return canExecute.Invoke(objects);
            return true;
        }

        /// <summary>
        /// Выполнить действие
        /// </summary>
        /// <param name="objects">Объекты для выполнения действия</param>
        public void Execute(ObjectBaseList objects)
        {
            execute.Invoke(objects);
        }

        /// <summary>
        /// Информация о действии
        /// </summary>
        string ICustomAction.Caption
        {
            get { return caption; }
        }

        string ICustomAction.Name
        {
            get { return name; }
        }
    }
}
