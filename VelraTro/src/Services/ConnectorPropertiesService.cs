/*
 * Exposes a LocalConnector's debug flag through IConnectorProperties and keeps no state of its own
 * beyond the connector reference. Both accessors read or write Connector.DebugMode directly, so
 * Connector must be assigned before the property is used.
 */
using Calculation.Controls.Service;

using Calculation.Database;

using Calculation.Database.Interfaces;

using Calculation.Dialogs;

using Calculation.Interfaces;

using Calculation.Service;

using global::System;

using global::System.Collections.Generic;

using global::System.Data;

using global::System.Data.Common;

using global::System.IO;

using global::System.Linq;

using global::System.Security.Policy;

using global::System.Text;

using global::System.Text.RegularExpressions;

using global::System.Management;

using global::System.Reflection;

using global::System.Runtime.Serialization;

using Service = global::Calculation.Service;

namespace CalculationServer.Services
{
	class ConnectorPropertiesService : ServerService, IConnectorProperties
	{

		private LocalConnector connector = null;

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



		/// <summary>
		/// As an explicit interface implementation, this is reachable only through an
		/// IConnectorProperties reference.
		/// </summary>
		bool IConnectorProperties.DebugMode { get => Connector.DebugMode; set => Connector.DebugMode = value; }

	}
}
