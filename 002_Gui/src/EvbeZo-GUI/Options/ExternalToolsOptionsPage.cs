using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mars.Common.Options;
using Mars.quariVia.PhotoProcessor.Gui.Services;

namespace Mars.quariVia.PhotoProcessor.Gui.Options
{
    /// <summary>
    /// Lists the external tools of the Actions menu and edits them; OK saves them through the tools service.
    /// </summary>
    public class ExternalToolsOptionsPage : UserControl, IOptionPage
    {
        private readonly IExternalToolsService toolsService;
        private readonly BindingSource tools = new BindingSource { DataSource = typeof(ExternalTool) };
        private readonly ListBox lstTools = new ListBox { DisplayMember = "Title", Left = 8, Top = 8, Width = 150, Height = 240 };
        private readonly Button btnAdd = new Button { Text = "Add", Left = 8, Top = 254, Width = 72 };
        private readonly Button btnRemove = new Button { Text = "Remove", Left = 86, Top = 254, Width = 72 };
        private readonly CheckBox chkAfterProcessing = new CheckBox { Text = "Run on each processed file", Left = 170, Top = 164, Width = 240 };

        public ExternalToolsOptionsPage(IExternalToolsService toolsService)
        {
            this.toolsService = toolsService;
            Name = "ExternalToolsOptionsPage";
            Size = new System.Drawing.Size(428, 289);
            lstTools.DataSource = tools;
            Controls.AddRange(new Control[] { lstTools, btnAdd, btnRemove, chkAfterProcessing });
            var fields = new[] { "Title", "Command", "Arguments", "Directory" };
            for (int i = 0; i < fields.Length; i++)
            {
                Controls.Add(new Label { Text = fields[i], Left = 170, Top = 11 + i * 38, AutoSize = true });
                var box = new TextBox { Name = "txt" + fields[i], Left = 170, Top = 27 + i * 38, Width = 250 };
                box.DataBindings.Add("Text", tools, fields[i], true, DataSourceUpdateMode.OnPropertyChanged);
                Controls.Add(box);
            }
            chkAfterProcessing.DataBindings.Add("Checked", tools, "ExecuteAfterProcessing", true, DataSourceUpdateMode.OnPropertyChanged);
            btnAdd.Click += (s, e) => tools.Position = tools.Add(new ExternalTool { Title = "New tool" });
            btnRemove.Click += (s, e) =>
            {
                if (tools.Current != null)
                    tools.RemoveCurrent();
            };
            tools.CurrentItemChanged += (s, e) => lstTools.DisplayMember = "Title";
        }

        public string Caption
        {
            get { return "External tools"; }
        }

        public Control Control
        {
            get { return this; }
        }

        public int Index
        {
            get { return 12; }
        }

        public void LoadFromSettings()
        {
            tools.Clear();
            foreach (var tool in toolsService.Tools)
                tools.Add(new ExternalTool { Title = tool.Title, Command = tool.Command, Arguments = tool.Arguments, Directory = tool.Directory, ExecuteAfterProcessing = tool.ExecuteAfterProcessing });
        }

        public void SaveToSettings()
        {
            toolsService.SaveTools(tools.Cast<ExternalTool>().ToList());
        }

        public void Reset()
        {
            tools.Clear();
        }

        public string ErrorText
        {
            get { return tools.Cast<ExternalTool>().Count(t => t.ExecuteAfterProcessing) > 1 ? "Only one tool can run on each processed file." : string.Empty; }
        }

        public string ApplyAfterRestartText
        {
            get { return string.Empty; }
        }
    }
}
