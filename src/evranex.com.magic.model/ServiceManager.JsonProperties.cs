/*
 * Probes dynamic objects: IsAssigned reads the "assigned" flag only when HasJsonProperty finds a
 * non-null value through the indexer, and HasProperty looks for a declared property by reflection;
 * both probes turn any exception into false.
 */
using System;
using System.Data.SQLite;
using System.Dynamic;
using System.Security;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {

		#region PRIVATE METHODS

		private bool IsAssigned(dynamic data)
		{

			bool ret = false;

			if (HasJsonProperty(data, "assigned"))
			{

				ret = data.assigned;

			}
			else
			{

				ret = false;

			}

			return ret;

		}

		private bool HasJsonProperty(dynamic dynamicObj, string name)
		{

			try
			{

				var prop = dynamicObj[name ?? ""];

				if (prop == null)
				{

					return false;

				}


				return true;

			}
			catch (Exception e)
			{

				return false;

			}

		}

		private bool HasProperty(dynamic dynamicObj, string name)
		{

			try
			{

				// GetProperty yields null for an unknown name, so reading Name throws and the
				// catch returns false.
				var propName = dynamicObj.GetType().GetProperty(name ?? "").Name;

				return true;

			}
			catch (Exception e)
			{

				return false;

			}

		}

		#endregion

	}
}
