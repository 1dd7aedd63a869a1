/*
 * A condition whose Result is a fixed bool given to the constructor, false by default;
 * TrueCondition and FalseCondition override Result with a constant and ignore that field.
 */
using System.Windows.Forms;


namespace Setup.Elements
{
    class Condition
    {
        bool cond;
        public Condition()
        { }
        public Condition(bool value)
        {
            cond = value;
        }
        public virtual bool Result
        {
            get
            { return cond; }
        }

    }

    class TrueCondition:Condition
    {
        public override bool Result
        {
            get
            { return true; }
        }
    }
    class FalseCondition : Condition
    {
        public override bool Result
        {
            get
            { return false; }
        }
    }
}
