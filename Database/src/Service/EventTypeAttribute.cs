/*
 * Declares a method-only attribute that tags a method with an EventType value, set through the
 * constructor or the Type property.
 */
using System;


namespace Calculation.Database.Service
{
    [AttributeUsage(AttributeTargets.Method)]
    public class EventTypeAttribute : Attribute
    {
        private EventType type;
        public EventTypeAttribute(EventType eventType)
        {
            Type = eventType;
        }

        public EventType Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
