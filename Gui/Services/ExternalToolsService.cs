/*
 * Holds the external tools list loaded from settings, saves edits back to settings and runs tools
 * on files. After processing, a file is run through the tool flagged ExecuteAfterProcessing.
 */
using System.Collections.Generic;
using System.Linq;
using Mars.quariVia.Core;

namespace Mars.quariVia.PhotoProcessor.Gui.Services
{
	public class ExternalToolsService: IExternalToolsService, IService
	{
		private IEnumerable<ExternalTool> tools;

		public IEnumerable<ExternalTool> Tools
		{
			// Returns a new array, so callers get a snapshot.
			get { return tools.ToArray(); }
		}

		public ExternalToolsService()
		{
			LoadTools();
		}

		private void LoadTools()
		{
			// A null setting becomes an empty list.
			tools = Properties.Settings.Default.ExternalTools ?? Enumerable.Empty<ExternalTool>();
		}

		public void SaveTools(IEnumerable<ExternalTool> tools)
		{
			this.tools = tools;
			Properties.Settings.Default.ExternalTools = this.tools.ToArray();
		}

		public void Execute(ExternalTool tool, string[] files)
		{
			tool.Execute(files);
		}

		public void ExecutePostProcess(string[] files)
		{
			// At most one tool may be flagged; SingleOrDefault throws when two are flagged.
			var tool = tools.SingleOrDefault(e => e.ExecuteAfterProcessing);
			if (tool != null)
			{
				tool.Execute(files);
			}
		}
	}
}
