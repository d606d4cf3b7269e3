/*
 * Asks for a template name held in ViewModel.TemplateName: the box is filled from it on Load, and
 * every edit writes the trimmed text back. OK sets the hosting form's DialogResult only after
 * NameValidator.IsValid and then ViewModel.CheckName both pass; otherwise a warning is shown and
 * the form stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Extensions;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 询问模板名称：名称须有效且不与已有模板重名才能确定
    /// </summary>
    public class AskTemplateNameUC : UserControl
    {
        private readonly TextBox txtName = new TextBox { Location = new Point(90, 20), Width = 220 };

        public AskTemplateNameViewModel ViewModel { get; } = ServiceLocator.Current.GetInstance<AskTemplateNameViewModel>();

        public AskTemplateNameUC()
        {
            Size = new Size(340, 110);
            var btOK = new Button { Text = "确定(&O)", Location = new Point(150, 62) };
            var btCancel = new Button { Text = "取消(&C)", Location = new Point(235, 62) };
            Controls.AddRange(new Control[] { new Label { Text = "模板名称", Location = new Point(20, 23), AutoSize = true }, txtName, btOK, btCancel });

            Load += (s, e) => txtName.Text = ViewModel.TemplateName;
            // Trimmed, so leading and trailing spaces never reach the view model or its checks.
            txtName.TextChanged += (s, e) => ViewModel.TemplateName = txtName.Text.Trim();
            btOK.Click += (s, e) =>
            {
                // Format is checked before uniqueness, so an invalid name never reaches CheckName.
                if (!NameValidator.IsValid(ViewModel.TemplateName))
                {
                    ClientMessage.ShowMessage("设定模板名称", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.NMLWarning, "模板名称不能为空，且必须是字母、数字或中文的组合");
                    return;
                }
                if (!ViewModel.CheckName())
                {
                    ClientMessage.ShowMessage("设定模板名称", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.NMLWarning, $"模板名称 `{ViewModel.TemplateName}` 已存在，不可重复");
                    return;
                }
                FindForm().DialogResult = DialogResult.OK;
            };
            btCancel.Click += (s, e) => FindForm().DialogResult = DialogResult.Cancel;
        }
    }
}
