/*
 * Edits a working copy of the external tools: LoadFromSettings copies the service's tools into the
 * list, the text boxes and check box write straight into the selected copy, and SaveToSettings
 * hands the whole list back to the service. ShowTool refreshes the editors from the selection,
 * with a flag set so those refreshes are not taken as edits.
 */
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
        private readonly ListBox lstTools = new ListBox { DisplayMember = "Title", Left = 8, Top = 8, Width = 150, Height = 240 };
        private readonly Button btnAdd = new Button { Text = "Add", Left = 8, Top = 254, Width = 72 };
        private readonly Button btnRemove = new Button { Text = "Remove", Left = 86, Top = 254, Width = 72 };
        private readonly CheckBox chkAfterProcessing = new CheckBox { Text = "Run on each processed file", Left = 170, Top = 164, Width = 240 };
        /// <summary>
        /// Indexed like the field names and like the values array in ShowTool; the three orders
        /// must match.
        /// </summary>
        private readonly TextBox[] boxes;
        /// <summary>
        /// True while ShowTool fills the editors, so their change events do not write back into a
        /// tool.
        /// </summary>
        private bool loading;

        public ExternalToolsOptionsPage(IExternalToolsService toolsService)
        {
            this.toolsService = toolsService;
            Name = "ExternalToolsOptionsPage";
            Size = new System.Drawing.Size(428, 289);
            Controls.AddRange(new Control[] { lstTools, btnAdd, btnRemove, chkAfterProcessing });
            var fields = new[] { "Title", "Command", "Arguments", "Directory" };
            boxes = new TextBox[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                // Each field name must match a string property of ExternalTool, or GetProperty
                // returns null and the first edit throws.
                var property = typeof(ExternalTool).GetProperty(fields[i]);
                Controls.Add(new Label { Text = fields[i], Left = 170, Top = 11 + i * 38, AutoSize = true });
                var box = boxes[i] = new TextBox { Name = "txt" + fields[i], Left = 170, Top = 27 + i * 38, Width = 250 };
                // Both property and box are declared inside the loop, so each handler keeps its
                // own pair.
                box.TextChanged += (s, e) => Edit(tool => property.SetValue(tool, box.Text));
                Controls.Add(box);
            }
            chkAfterProcessing.CheckedChanged += (s, e) => Edit(tool => tool.ExecuteAfterProcessing = chkAfterProcessing.Checked);
            lstTools.SelectedIndexChanged += (s, e) => ShowTool();
            // Adding selects the new item, which runs ShowTool through SelectedIndexChanged.
            btnAdd.Click += (s, e) => lstTools.SelectedIndex = lstTools.Items.Add(new ExternalTool { Title = "New tool" });
            btnRemove.Click += (s, e) =>
            {
                if (lstTools.SelectedIndex >= 0)
                    lstTools.Items.RemoveAt(lstTools.SelectedIndex);
                ShowTool();
            };
            ShowTool();
        }

        private ExternalTool Current
        {
            get { return lstTools.SelectedItem as ExternalTool; }
        }

        private void ShowTool()
        {
            loading = true;
            // With nothing selected, empty values are shown and the editors are disabled.
            var tool = Current ?? new ExternalTool { Arguments = "" };
            var values = new[] { tool.Title, tool.Command, tool.Arguments, tool.Directory };
            for (int i = 0; i < boxes.Length; i++)
            {
                boxes[i].Text = values[i] ?? "";
                boxes[i].Enabled = Current != null;
            }
            chkAfterProcessing.Checked = tool.ExecuteAfterProcessing;
            chkAfterProcessing.Enabled = Current != null;
            loading = false;
        }

        /// <summary>
        /// Writes an edit into the selected tool; the list shows its title again.
        /// </summary>
        private void Edit(System.Action<ExternalTool> change)
        {
            if (loading || Current == null)
                return;
            change(Current);
            // Putting the item back at its index makes the list redraw it, so a changed title
            // shows at once.
            lstTools.Items[lstTools.SelectedIndex] = Current;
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
            lstTools.Items.Clear();
            // New copies are made, so edits reach the service's tools only when SaveToSettings
            // runs.
            foreach (var tool in toolsService.Tools)
                lstTools.Items.Add(new ExternalTool { Title = tool.Title, Command = tool.Command, Arguments = tool.Arguments, Directory = tool.Directory, ExecuteAfterProcessing = tool.ExecuteAfterProcessing });
            lstTools.SelectedIndex = lstTools.Items.Count > 0 ? 0 : -1;
            ShowTool();
        }

        public void SaveToSettings()
        {
            toolsService.SaveTools(lstTools.Items.Cast<ExternalTool>().ToList());
        }

        public void Reset()
        {
            lstTools.Items.Clear();
            ShowTool();
        }

        public string ErrorText
        {
            // More than one tool with ExecuteAfterProcessing set gives an error text; zero or one
            // gives none.
            get { return lstTools.Items.Cast<ExternalTool>().Count(t => t.ExecuteAfterProcessing) > 1 ? "Only one tool can run on each processed file." : string.Empty; }
        }

        public string ApplyAfterRestartText
        {
            get { return string.Empty; }
        }
    }
}
