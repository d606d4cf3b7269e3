// Stand-in for the DevExpress editors (XtraEditors): the grid's repository items building WinForms in-place editors
// (combo, spin, date, check, button), the checked combo box on a drop-down checked list, and XtraMessageBox on MessageBox.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple,
    }

    public enum ButtonPredefines
    {
        Ellipsis,
        Combo,
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor,
        HideTextEditor,
    }

    public class EditorButton
    {
        public EditorButton()
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
        public new void AddRange(IEnumerable<EditorButton> buttons) => base.AddRange(buttons);
    }

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public object Value { get; set; }

        public string DisplayText { get; set; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    /// <summary>勾选下拉框的一项</summary>
    public class CheckedListBoxItem
    {
        public object Value { get; set; }

        public string Description { get; set; }

        public CheckState CheckState { get; set; }

        public bool Enabled { get; set; } = true;

        public override string ToString() => Description ?? Value?.ToString();
    }

    public class CheckedListBoxItemCollection : List<CheckedListBoxItem>
    {
        public void Add(object value, string description, CheckState state, bool enabled)
        {
            Add(new CheckedListBoxItem { Value = value, Description = description, CheckState = state, Enabled = enabled });
        }

        /// <summary>
        /// Empty, and this collection raises no change notifications, so nothing is batched;
        /// DevExpress defers item change notifications between BeginUpdate and EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public enum EditValueTypeCollection
    {
        CSV,
        List,
    }

    public class MaskProperties
    {
        public string EditMask { get; set; }
    }

    /// <summary>表格列的编辑器设置：显示文本与在单元格上建的编辑控件</summary>
    public abstract class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }

        public bool AutoHeight { get; set; }

        public BorderStyles BorderStyle { get; set; }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        public FormatInfo EditFormat { get; } = new FormatInfo();

        public event CustomDisplayTextEventHandler CustomDisplayText;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public string GetDisplayText(object value, string text)
        {
            var e = new CustomDisplayTextEventArgs { Value = value, DisplayText = text };
            CustomDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        /// <summary>在单元格上建编辑控件：changing 报告编辑中的值，close 结束编辑</summary>
        public virtual Control CreateEditor(object value, Action<object> changing, Action close) => null;
    }

    public class RepositoryItemButtonEdit : RepositoryItem
    {
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public event EventHandler CheckedChanged;

        public void RaiseCheckedChanged(object sender) => CheckedChanged?.Invoke(sender, EventArgs.Empty);
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        public List<object> Items { get; } = new List<object>();

        public TextEditStyles TextEditStyle { get; set; }

        public int DropDownItemHeight { get; set; }

        public event CustomDisplayTextEventHandler CustomItemDisplayText;

        private sealed class Entry
        {
            public object Value;
            public string Text;

            public override string ToString() => Text;
        }

        public override Control CreateEditor(object value, Action<object> changing, Action close)
        {
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (var item in Items)
            {
                var e = new CustomDisplayTextEventArgs { Value = item, DisplayText = item?.ToString() };
                CustomItemDisplayText?.Invoke(this, e);
                combo.Items.Add(new Entry { Value = item, Text = e.DisplayText });
                if (Equals(item, value))
                {
                    combo.SelectedIndex = combo.Items.Count - 1;
                }
            }
            combo.SelectionChangeCommitted += (s, e) =>
            {
                changing(((Entry)combo.SelectedItem).Value);
                close();
            };
            return combo;
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItem
    {
        public decimal Increment { get; set; } = 1;

        public MaskProperties Mask { get; } = new MaskProperties();

        public override Control CreateEditor(object value, Action<object> changing, Action close)
        {
            var spin = new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue, Increment = Increment, DecimalPlaces = Increment < 1 ? 2 : 0 };
            spin.Value = Convert.ToDecimal(value ?? 0);
            spin.ValueChanged += (s, e) =>
            {
                if (value is int)
                {
                    changing((int)spin.Value);
                }
                else
                {
                    changing((double)spin.Value);
                }
            };
            spin.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    close();
                }
            };
            spin.Leave += (s, e) => close();
            return spin;
        }
    }

    public class RepositoryItemDateEdit : RepositoryItem
    {
        public DateTime MaxValue { get; set; }

        public RepositoryItemDateEdit CalendarTimeProperties => this;

        public override Control CreateEditor(object value, Action<object> changing, Action close)
        {
            var date = new DateEdit(this) { Format = DateTimePickerFormat.Short };
            date.Value = value is DateTime d ? d : DateTime.Today;
            date.ValueChanged += (s, e) => changing(date.Value.Date);
            date.CloseUp += (s, e) => close();
            return date;
        }
    }

    public class RepositoryItemCheckedComboBoxEdit : RepositoryItem
    {
        public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();

        public string DisplayMember { get; set; }

        public EditValueTypeCollection EditValueType { get; set; }

        public Size PopupFormMinSize { get; set; }

        public string SelectAllItemCaption { get; set; }

        public bool ShowButtons { get; set; }

        public bool ShowPopupCloseButton { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>表格里的日期编辑控件</summary>
    /// <summary>进度条：EditValue 为 0～100 的进度</summary>
    public class ProgressBarControl : ProgressBar
    {
        public RepositoryItemProgressBar Properties { get; } = new RepositoryItemProgressBar();

        public object EditValue
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, Convert.ToInt32(value)));
        }
    }

    public class RepositoryItemProgressBar : System.ComponentModel.ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class DateEdit : DateTimePicker
    {
        public DateEdit(RepositoryItemDateEdit properties)
        {
            Properties = properties;
        }

        public RepositoryItemDateEdit Properties { get; }

        /// <summary>编辑器打开后套用设置（最大日期）</summary>
        public void ApplyProperties()
        {
            // Properties.MaxValue reaches the picker only through this call, which the grid makes
            // after the editor is shown; the DevExpress DateEdit applies its properties by itself.
            // A MaxValue at or below MinDate, such as the default DateTime value, leaves the
            // picker without an upper limit.
            if (Properties.MaxValue > MinDate)
            {
                MaxDate = Properties.MaxValue;
            }
        }
    }

    /// <summary>
    /// 勾选下拉框：画出 CustomDisplayText 给出的文本，点开是可勾选的列表，勾选改变时发 EditValueChanged。
    /// </summary>
    public class CheckedComboBoxEdit : Control
    {
        private readonly ContextMenuStrip popup = new ContextMenuStrip();

        public CheckedComboBoxEdit()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
            Click += (s, e) => ShowPopup();
        }

        public RepositoryItemCheckedComboBoxEdit Properties { get; } = new RepositoryItemCheckedComboBoxEdit();

        public event CustomDisplayTextEventHandler CustomDisplayText;

        public event EventHandler EditValueChanged;

        public void ShowPopup()
        {
            popup.Items.Clear();
            foreach (var item in Properties.Items)
            {
                var menuItem = new ToolStripMenuItem(item.ToString()) { Checked = item.CheckState == CheckState.Checked, Enabled = item.Enabled, CheckOnClick = true, Tag = item };
                menuItem.CheckedChanged += (s, e) => SetChecked((CheckedListBoxItem)((ToolStripMenuItem)s).Tag, ((ToolStripMenuItem)s).Checked);
                popup.Items.Add(menuItem);
            }
            popup.Show(this, new Point(0, Height));
        }

        /// <summary>改一项的勾选（点选列表时）</summary>
        public void SetChecked(CheckedListBoxItem item, bool isChecked)
        {
            item.CheckState = isChecked ? CheckState.Checked : CheckState.Unchecked;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>显示的文本：缺省为勾选项，可由 CustomDisplayText 改写</summary>
        public string DisplayText
        {
            get
            {
                var e = new CustomDisplayTextEventArgs { DisplayText = string.Join(", ", Properties.Items.Where(i => i.CheckState == CheckState.Checked)) };
                CustomDisplayText?.Invoke(this, e);
                return e.DisplayText;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Gray, ButtonBorderStyle.Solid);
            TextRenderer.DrawText(e.Graphics, DisplayText + " ▾", Font, Rectangle.Inflate(ClientRectangle, -3, 0), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// Shows a standard WinForms MessageBox, so the dialog has none of the DevExpress skinned
        /// look.
        /// </summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }
    }
}

namespace DevExpress.LookAndFeel
{
    internal static class NamespacePlaceholder
    {
    }
}
