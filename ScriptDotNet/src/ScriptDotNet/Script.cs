using System;
using System.Collections.Generic;
using Tools;

namespace ScriptDotNet
{
    public class Script
    {
        public static int unigueIdStatic = 0;
        /// <summary>
        /// The host may overwrite this id; doing so does not change the static counter.
        /// </summary>
        public int UnigueId { get { return unigueId; } set { unigueId = value; } }
        int unigueId = 0;

        JsProg compiled_script;

        ScriptContext ScriptContext;

        /// <summary>
        /// Список названий всех обьектов которые используются в этом скрипте.
        /// </summary>
        public List<string> ObjectNames;

        public Script()
        {
            // Each new Script takes the current static counter value and then advances it, so ids
            // run 0, 1, 2… in creation order.
            UnigueId = unigueIdStatic++;
            ScriptContext = new ScriptContext();
            ScriptContext.script = this;

            // Every script starts out with DateTime registered as a type under that name.
            ScriptContext.AddType("DateTime", typeof(DateTime));
        }
        public object Lookup(string id)
        {
            return ScriptContext.Lookup(id);
        }

        /// <summary>
        /// Добавить обьект в userVariables
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddObject(string name, object value)
        {
            ScriptContext.AddObject(name, value);
        }
        /// <summary>
        /// Добавить тип в userTypes
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddType(string name, Type value)
        {
            ScriptContext.AddType(name, value);
        }
        /// <summary>
        /// Очистить  userVariables
        /// </summary>
        public void ClearObjects()
        {
            ScriptContext.ClearObjects();
        }
        /// <summary>
        /// Очистить userTypes
        /// </summary>
        public void ClearTypes()
        {
            ScriptContext.ClearTypes();
        }

        /// <summary>
        /// Parses the text once and collects the identifier names it uses. The returned Script has
        /// no host objects, only the default DateTime type.
        /// </summary>
        public static Script Compile(string script_text)
        {
            Parser p = new syntax();
            Script scr = new Script();
            // A parse result that is not a JsProg throws InvalidCastException here.
            scr.compiled_script = (JsProg)p.Parse(script_text);
            // ObjectNames is filled only here; a Script made with its constructor keeps it null.
            scr.ObjectNames = new List<string>();
            GetObjects(scr.compiled_script, scr.ObjectNames);
            return scr;
        }

        #region Обработчик запроса значения
        /// <summary>
        /// Обработчик запроса значения.
        /// Он инициируется когда встречается идентификатор, неопределенный в userContext
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        public class NeedValue_EventArgs : EventArgs
        {

            #region Свойства

            string name;
            /// <summary>
            /// Имя объекта для которого запрашивается значение
            /// </summary>
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            object executeSender = null;
            /// <summary>
            /// Отправитель запроса
            /// </summary>
            public Object ExecuteSender
            {
                get { return executeSender; }
            }

            object value = null;
            /// <summary>
            /// Возвращаемое значение
            /// </summary>
            public Object Value
            {
                get
                {

                    return value;
                }
                set
                {
                    this.value = value;
                }
            }
            #endregion



            /// <summary>
            /// Конструктор.
            /// </summary>
            /// <param name="ExecuteSender"></param>
            /// <param name="name">Название запрашиваемого имени.</param>
            public NeedValue_EventArgs(Object ExecuteSender, string name)
            {
                executeSender = ExecuteSender;
                Name = name;
            }

        }
        /// <summary>
        /// Событие запроса значения. Вызывается из кода ядра скриптов когда он встречает
        /// выражение которое нельзя обработать внутренними механизмами.
        /// Получив событие со стороны ядра, внешний код может вернуть значение переменной.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void NeedValue_EventHandler(Object sender, NeedValue_EventArgs e); 
        public event NeedValue_EventHandler NeedValue;
        /// <summary>
        /// Вызывает событие NeedValue.
        /// </summary>
        /// <param name="e"></param>
        internal virtual void OnNeedValue(NeedValue_EventArgs e)
        {
            // With no subscribers nothing is raised and e.Value stays null.
            if (NeedValue != null)
                NeedValue(this, e);
        }
        #endregion

        /// <summary>
        /// Collects identifier names in visiting order, keeping duplicates. A null node returns at
        /// once, so an if without a second branch is fine.
        /// </summary>
        static void GetObjects(JsProg prog, List<string> objectNames)
        {
            if (prog == null) return;
            foreach (JsProg node in prog.Nodes)
            {
                if (node is Expression)
                {
                    GetObjects2(node as Expression, objectNames);
                }
                else if(node is IfStatement)
                {
                    GetObjects2((node as IfStatement).cnd, objectNames);
                    // Both branches are searched, whichever one would run.
                    GetObjects((node as IfStatement).stm1,objectNames);
                    GetObjects((node as IfStatement).stm2,objectNames);
                }
                else
                    GetObjects(node, objectNames);
            }
        }
       /// <summary>
       /// A name is added only when an IdnExpression sits directly in e1 or e2. Function arguments
       /// and both parts of a member expression are searched recursively.
       /// </summary>
       static void GetObjects2(Expression exp, List<string> objectNames)
        {
            if (exp is FunctionCall)
            {
                foreach (Expression node in (exp as FunctionCall).alo.Nodes)
                {
                    GetObjects2(node, objectNames);
                }
            }

            if (exp is ResolvingMemberExpression)
            {
                GetObjects2((exp as ResolvingMemberExpression).me, objectNames);
                GetObjects2((exp as ResolvingMemberExpression).pe, objectNames);
            }
            if (exp.e1 != null)
            {
                // An identifier child is recorded by name and not descended into.
                if (exp.e1 is IdnExpression)
                {
                    objectNames.Add((exp.e1 as IdnExpression).IdName);
                }
                else
                    GetObjects2(exp.e1, objectNames);
            }
            if (exp.e2 != null)
            {
                if (exp.e2 is IdnExpression)
                {
                    objectNames.Add((exp.e2 as IdnExpression).IdName);
                }
                else
                    GetObjects2(exp.e2, objectNames);
            }
        }
        public void Execute(Object sender)
        {
            // The sender is exposed through the context only while this script runs and is reset
            // to null after it finishes.
            ScriptContext.ExecuteSender = sender;
            try
            {
                compiled_script.Execute(ScriptContext);
            }
            catch (JumpException je)
            {
                // A return ends the script; a break or continue outside a loop stays an error.
                if (!(je.Jump is ReturnStatement))
                    throw;
            }
            ScriptContext.ExecuteSender = null;
        }
    }
}
