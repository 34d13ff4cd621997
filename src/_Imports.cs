/*
 * Namespace imports; the class holds only one empty protected method.
 */
using System.Collections.Concurrent;
using Oblalix.Net.Core;
using Volo.Abp.Application;

namespace Oblalix.Web.Foundation;

public class _Imports
{
	protected void Execute()
	{
	}
}
