// Stand-in for DevExpress.XtraBars (not served by any registry): bars, bar items and popup menus
// on top of ToolStrip. Only the members the module calls.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarManager : Component
    {
    }

    public class Bar : ToolStrip
    {
        public BarManager Manager { get; set; }
    }

    public enum BarButtonStyle { Default, DropDown }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>
    /// Carries no data in this stub, while the DevExpress event arguments give the clicked Item and
    /// its Link.
    /// </summary>
    public class ItemClickEventArgs : EventArgs
    {
    }

    public class BarItem
    {
        private string caption;
        private bool enabled = true;
        internal ToolStripItem Link;

        public event ItemClickEventHandler ItemClick;

        public string Caption
        {
            get { return caption; }
            set { caption = value; if (Link != null) Link.Text = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; if (Link != null) Link.Enabled = value; }
        }

        // Shows this item through the given ToolStrip item; a split button raises ItemClick from its
        // button part only.
        internal ToolStripItem Place(ToolStripItem link)
        {
            Link = link;
            link.Text = caption;
            link.Enabled = enabled;
            link.Tag = this;
            EventHandler click = (s, e) => { if (ItemClick != null) ItemClick(this, new ItemClickEventArgs()); };
            if (link is ToolStripSplitButton)
                ((ToolStripSplitButton)link).ButtonClick += click;
            else
                link.Click += click;
            return link;
        }
    }

    public class BarButtonItem : BarItem
    {
        private BarButtonStyle buttonStyle;
        private PopupMenu dropDownControl;

        public BarButtonStyle ButtonStyle
        {
            get { return buttonStyle; }
            set
            {
                buttonStyle = value;
                if (value == BarButtonStyle.DropDown && Link != null && Link.Owner != null && !(Link is ToolStripSplitButton))
                {
                    ToolStrip strip = Link.Owner;
                    int index = strip.Items.IndexOf(Link);
                    ToolStripItem old = Link;
                    strip.Items.Remove(old);
                    strip.Items.Insert(index, Place(new ToolStripSplitButton(old.Text, old.Image)));
                    DropDownControl = dropDownControl;
                }
            }
        }

        public PopupMenu DropDownControl
        {
            get { return dropDownControl; }
            set
            {
                dropDownControl = value;
                if (value != null && Link is ToolStripSplitButton)
                    ((ToolStripSplitButton)Link).DropDown = value.Menu;
            }
        }
    }

    public class BarItemLink
    {
        public BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; private set; }
    }

    public class BarItemLinkCollection
    {
        private readonly ToolStripItemCollection items;

        internal BarItemLinkCollection(ToolStripItemCollection items) { this.items = items; }

        public int Count { get { return items.Count; } }

        public BarItemLink this[int index] { get { return new BarItemLink((BarItem)items[index].Tag); } }

        public void Clear() { items.Clear(); }
    }

    public class PopupMenu : Component, ISupportInitialize
    {
        internal readonly ContextMenuStrip Menu = new ContextMenuStrip();

        /// <summary>
        /// The manager argument is ignored in this stub, while a DevExpress popup menu keeps it as
        /// its Manager.
        /// </summary>
        public PopupMenu(BarManager manager)
        {
            ItemLinks = new BarItemLinkCollection(Menu.Items);
        }

        public BarItemLinkCollection ItemLinks { get; private set; }

        public void AddItem(BarItem item)
        {
            Menu.Items.Add(item.Place(new ToolStripMenuItem()));
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
