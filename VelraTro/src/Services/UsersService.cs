/*
 * Gives remote callers the user names from the shared DataSchema through IUsersService.
 */
using System;
using System.Collections.Generic;
using Calculation.Database.Interfaces;
using Calculation.Database;

namespace CalculationServer.Services
{
    internal class UsersService : ServerService, IUsersService
    {
        private LocalConnector connector = null;

        public UsersService()
        {

        }

        #region IUsersService Members

        public LocalConnector Connector
        {
            get
            {
                return connector;
            }
            set
            {
                connector = value;
            }
        }

        List<String> IUsersService.GetUsernames()
        {
            List<string> result = new List<string>();
            // Groups are left out, as is any user whose caption is exactly "Admin" in an ordinal,
            // case-sensitive comparison. The names keep the order of DataSchema.Instance.AllUsers.
            foreach(User u in DataSchema.Instance.AllUsers)
            {
                if (!(u is UsersGroup) && u.UserCaption != "Admin")
                    result.Add(u.UserCaption);
            }
            return result;
        }

        #endregion
    }
}
