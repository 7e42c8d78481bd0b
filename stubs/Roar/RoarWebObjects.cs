// Stand-in for the Roar SDK's web objects (Roar.WebObjects.*), written for this project from the game's
// callers: the script call's arguments and answer (the result as an XmlNode whose first child's InnerText is
// the script's value), the item catalogue answer and the user-create answer.
using System.Collections.Generic;

namespace Roar.WebObjects.Scripts
{
	public class RunArguments
	{
		public string script;
		/// <summary>The script's arguments as JSON text, e.g. "[]" or {"task_ikey":"..."}.</summary>
		public string args;
	}

	public class RunResponse
	{
		public RunResult result;
	}

	public class RunResult
	{
		/// <summary>A System.Xml.XmlNode: &lt;result&gt;value&lt;/result&gt;.</summary>
		public object resultNode;
	}
}

namespace Roar.WebObjects.Items
{
	public class ViewAllResponse
	{
		public IList<Roar.DomainObjects.ItemArchetype> items = new List<Roar.DomainObjects.ItemArchetype>();
	}
}

namespace Roar.WebObjects.User
{
	public class CreateResponse
	{
	}
}
