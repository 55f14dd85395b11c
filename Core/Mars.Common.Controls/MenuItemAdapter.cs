/*
 * Holds a menu item's text, handler, image and display options, and builds the matching
 * ToolStripItem the first time it is asked for. Later calls return that same item. Enabled and
 * Checked carry on reaching it after it is built. Sub-items are built recursively through their
 * own adapters. The separator subclass builds a ToolStripSeparator instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Mars.Common.Controls
{
    /// <summary>Describes a menu item and makes its ToolStripItem once.</summary>
    public class MenuItemAdapter
    {
        private readonly string text;
        private readonly EventHandler click;
        private readonly Image image;
        private bool enabled = true, isChecked;
        /// <summary>
        /// Null until GetToolStripItem first runs, then shared by every later call.
        /// </summary>
        protected ToolStripItem item;

        public MenuItemAdapter(string text = null, EventHandler Click = null, Image Image = null)
        {
            this.text = text;
            click = Click;
            image = Image;
        }

        public List<MenuItemAdapter> Items { get; } = new List<MenuItemAdapter>();

        public Keys ShortcutKeys { get; set; }

        public ToolStripItemAlignment Alignment { get; set; }

        /// <summary>Tooltip and accessible text (for an image-only item).</summary>
        public string ContextMenuText { get; set; }

        public ContentAlignment ImageAlign { get; set; } = ContentAlignment.MiddleCenter;

        public TextImageRelation TextImageRelation { get; set; } = TextImageRelation.ImageBeforeText;

        public bool Enabled
        {
            get { return enabled; }
            // Before the item exists, the value is only stored and is used when the item is built.
            set { enabled = value; if (item != null) item.Enabled = value; }
        }

        public bool Checked
        {
            get { return isChecked; }
            // Only a ToolStripMenuItem shows a check, so on a separator this only stores the
            // value.
            set { isChecked = value; if (item is ToolStripMenuItem mi) mi.Checked = value; }
        }

        /// <summary>The item's ToolStripMenuItem with its sub-items, the same one every call.</summary>
        public virtual ToolStripItem GetToolStripItem()
        {
            if (item == null)
            {
                // ShortcutKeys, Alignment, ImageAlign, TextImageRelation and ContextMenuText are
                // read only here, so setting them after the first call has no effect on the item.
                var mi = new ToolStripMenuItem(text, image, click)
                {
                    ShortcutKeys = ShortcutKeys, Alignment = Alignment, ImageAlign = ImageAlign, TextImageRelation = TextImageRelation,
                    Enabled = enabled, Checked = isChecked, ToolTipText = ContextMenuText, AccessibleName = ContextMenuText ?? text
                };
                // Each sub-adapter caches its own item, so calling this again does not duplicate
                // the children.
                mi.DropDownItems.AddRange(Items.Select(i => i.GetToolStripItem()).ToArray());
                item = mi;
            }
            return item;
        }
    }

    /// <summary>A menu separator.</summary>
    public class MenuItemSeparator : MenuItemAdapter
    {
        public override ToolStripItem GetToolStripItem()
        {
            // Only Alignment applies here; text, image, handler and sub-items are ignored.
            return item ?? (item = new ToolStripSeparator { Alignment = Alignment });
        }
    }
}
