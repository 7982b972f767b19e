// Stand-in for DevExpress.XtraEditors (not served by any registry): message box, panel, button and
// the drop-down list editor that the grid stand-in shows in its cells.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public PanelControl() { Padding = new Padding(2); }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        public SimpleButton() { TextImageRelation = TextImageRelation.ImageBeforeText; }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Only two styles exist in this stub; DevExpress also has HideTextEditor.
    /// </summary>
    public enum TextEditStyles { Standard, DisableTextEditor }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemComboBox
    {
        public RepositoryItemComboBox() { Items = new List<object>(); }

        public List<object> Items { get; private set; }

        public DevExpress.XtraEditors.Controls.TextEditStyles TextEditStyle { get; set; }

        public event EventHandler SelectedIndexChanged;

        internal void OnSelectedIndexChanged(object editor)
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(editor, EventArgs.Empty);
        }
    }
}
