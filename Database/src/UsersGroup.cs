/*
 * Models a user group as a User. It reuses the base user data and serialization, changes only the
 * caption's description, hides the group and password properties from property grids, and reports
 * type id 1009.
 */
using System;
using System.ComponentModel;
using Calculation.Interfaces;

namespace Calculation.Database
{
    [Serializable]
    public class UsersGroup : User, IType
    {
        public UsersGroup()
            : base()
        {

        }

        protected UsersGroup(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        [Description("Имя группы пользователей")]
        public override string UserCaption
        {
            get { return base.UserCaption; }
            set { base.UserCaption = value; }
        }

        /// <summary>
        /// Hidden only in property grids; code can still read and set a group's own Group through
        /// the base property.
        /// </summary>
        [Browsable(false)]
        public override UsersGroup Group
        {
            get { return base.Group; }
            set { base.Group = value; }
        }

        [Browsable(false)]
        public override string VisualPassword
        {
            get { return base.VisualPassword; }
            set { base.VisualPassword = value; }
        }

        int IType.TypeId { get { return 1009; } }
    }
}
