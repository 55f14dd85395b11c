using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mars.Common.Controls
{
    /// <summary>What a command button shows and does, and who keeps it.</summary>
    public class ButtonInfo
    {
        public ButtonInfo(string text, EventHandler click, Action<CommandButton> registerMethod)
        {
            Text = text;
            Click = click;
            RegisterMethod = registerMethod;
        }

        public string Text { get; }

        public EventHandler Click { get; }

        public Action<CommandButton> RegisterMethod { get; }
    }

    /// <summary>A button of the commands panel.</summary>
    public class CommandButton : Button
    {
        public string HeaderText
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>A column of command buttons, full width, equal heights, no gaps.</summary>
    public class CommandsPanel : Panel
    {
        private const int ButtonHeight = 40;

        public CommandsPanel()
        {
            Width = 160;
        }

        /// <summary>Makes a button for each info, adds it and hands it to its register method.</summary>
        public void AddButtons(IEnumerable<ButtonInfo> buttons)
        {
            foreach (var info in buttons)
            {
                var button = new CommandButton { HeaderText = info.Text, Dock = DockStyle.Top, Height = ButtonHeight };
                if (info.Click != null)
                    button.Click += info.Click;
                Controls.Add(button);
                button.BringToFront(); // docked top: the first added stays on top
                info.RegisterMethod?.Invoke(button);
            }
            RepositionButtons();
        }

        /// <summary>Lays the visible buttons out again (hidden ones leave no gap).</summary>
        public void RepositionButtons()
        {
            PerformLayout();
        }
    }
}
