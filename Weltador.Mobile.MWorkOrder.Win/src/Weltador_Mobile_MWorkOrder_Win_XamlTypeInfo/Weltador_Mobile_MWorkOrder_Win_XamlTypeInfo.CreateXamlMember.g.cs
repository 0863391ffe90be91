#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
namespace Weltador.Mobile.MWorkOrder.Win.Weltador_Mobile_MWorkOrder_Win_XamlTypeInfo {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks"," 14.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider {
        private global::Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName) {
            XamlMember xamlMember = null;
            switch (longMemberName) {
            case "Weltador.Mobile.MWorkOrder.Win.Controls.DetailDisplayStateSelector.SelectedState":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Controls.DetailDisplayStateSelector");
                xamlMember = new XamlMember(this, "SelectedState", "Weltador.Mobile.MWorkOrder.UILogic.Win.Details.DetailDisplayState");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_0_DetailDisplayStateSelector_SelectedState);
                xamlMember.Setter = (set_0_DetailDisplayStateSelector_SelectedState);
                break;
            case "WelriVio.UI.Controls.HeaderedContentControl.Header":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.HeaderedContentControl");
                xamlMember = new XamlMember(this, "Header", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_1_HeaderedContentControl_Header);
                xamlMember.Setter = (set_1_HeaderedContentControl_Header);
                break;
            case "WelriVio.UI.Controls.HeaderedContentControl.HeaderTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.HeaderedContentControl");
                xamlMember = new XamlMember(this, "HeaderTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_2_HeaderedContentControl_HeaderTemplate);
                xamlMember.Setter = (set_2_HeaderedContentControl_HeaderTemplate);
                break;
            case "WelriVio.UI.Controls.HeaderedContentControl.SubheaderTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.HeaderedContentControl");
                xamlMember = new XamlMember(this, "SubheaderTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_3_HeaderedContentControl_SubheaderTemplate);
                xamlMember.Setter = (set_3_HeaderedContentControl_SubheaderTemplate);
                break;
            case "WelriVio.UI.Controls.HeaderedContentControl.Subheader":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.HeaderedContentControl");
                xamlMember = new XamlMember(this, "Subheader", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_4_HeaderedContentControl_Subheader);
                xamlMember.Setter = (set_4_HeaderedContentControl_Subheader);
                break;
            case "WelriVio.UI.Summaries.SummaryPanel.ItemTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Summaries.SummaryPanel");
                xamlMember = new XamlMember(this, "ItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_5_SummaryPanel_ItemTemplate);
                xamlMember.Setter = (set_5_SummaryPanel_ItemTemplate);
                break;
            case "WelriVio.UI.Summaries.SummaryPanel.SummaryDef":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Summaries.SummaryPanel");
                xamlMember = new XamlMember(this, "SummaryDef", "WelriVio.UI.Summaries.SummaryDef");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_6_SummaryPanel_SummaryDef);
                xamlMember.Setter = (set_6_SummaryPanel_SummaryDef);
                break;
            case "WelriVio.UI.Summaries.SummaryPanel.IsFirstRowBold":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Summaries.SummaryPanel");
                xamlMember = new XamlMember(this, "IsFirstRowBold", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_7_SummaryPanel_IsFirstRowBold);
                xamlMember.Setter = (set_7_SummaryPanel_IsFirstRowBold);
                break;
            case "WelriVio.UI.Converters.StateValueSelector.Values":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Converters.StateValueSelector");
                xamlMember = new XamlMember(this, "Values", "System.Collections.ObjectModel.ObservableCollection`1<WelriVio.UI.Converters.StateValue>");
                xamlMember.Getter = (get_8_StateValueSelector_Values);
                xamlMember.Setter = (set_8_StateValueSelector_Values);
                break;
            case "WelriVio.UI.Converters.StateValue.Value":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Converters.StateValue");
                xamlMember = new XamlMember(this, "Value", "Object");
                xamlMember.Getter = (get_9_StateValue_Value);
                xamlMember.Setter = (set_9_StateValue_Value);
                break;
            case "WelriVio.UI.Converters.StateValue.State":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Converters.StateValue");
                xamlMember = new XamlMember(this, "State", "String");
                xamlMember.Getter = (get_10_StateValue_State);
                xamlMember.Setter = (set_10_StateValue_State);
                break;
            case "WelriVio.UI.Designer.DesignerLayoutPanel.HorizontalPadding":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayoutPanel");
                xamlMember = new XamlMember(this, "HorizontalPadding", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_11_DesignerLayoutPanel_HorizontalPadding);
                xamlMember.Setter = (set_11_DesignerLayoutPanel_HorizontalPadding);
                break;
            case "WelriVio.UI.Designer.DesignerLayoutPanel.RightAlignLastColumn":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayoutPanel");
                xamlMember = new XamlMember(this, "RightAlignLastColumn", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_12_DesignerLayoutPanel_RightAlignLastColumn);
                xamlMember.Setter = (set_12_DesignerLayoutPanel_RightAlignLastColumn);
                break;
            case "WelriVio.UI.Designer.DesignerLayoutPanel.VerticalPadding":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayoutPanel");
                xamlMember = new XamlMember(this, "VerticalPadding", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_13_DesignerLayoutPanel_VerticalPadding);
                xamlMember.Setter = (set_13_DesignerLayoutPanel_VerticalPadding);
                break;
            case "WelriVio.UI.Designer.DesignerLayoutPanel.AlignLabels":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayoutPanel");
                xamlMember = new XamlMember(this, "AlignLabels", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_14_DesignerLayoutPanel_AlignLabels);
                xamlMember.Setter = (set_14_DesignerLayoutPanel_AlignLabels);
                break;
            case "WelriVio.UI.Designer.DesignerLayoutPanel.Row":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayoutPanel");
                xamlMember = new XamlMember(this, "Row", "Int32");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsDependencyProperty();
                xamlMember.SetIsAttachable();
                xamlMember.Getter = (get_15_DesignerLayoutPanel_Row);
                xamlMember.Setter = (set_15_DesignerLayoutPanel_Row);
                break;
            case "WelriVio.UI.Designer.DesignerLayoutPanel.Column":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayoutPanel");
                xamlMember = new XamlMember(this, "Column", "Int32");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsDependencyProperty();
                xamlMember.SetIsAttachable();
                xamlMember.Getter = (get_16_DesignerLayoutPanel_Column);
                xamlMember.Setter = (set_16_DesignerLayoutPanel_Column);
                break;
            case "WelriVio.UI.Controls.LabeledContentControl.LabelLocation":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.LabeledContentControl");
                xamlMember = new XamlMember(this, "LabelLocation", "WelriVio.UI.Controls.LabelLocation");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_17_LabeledContentControl_LabelLocation);
                xamlMember.Setter = (set_17_LabeledContentControl_LabelLocation);
                break;
            case "WelriVio.UI.Controls.LabeledContentControl.Label":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.LabeledContentControl");
                xamlMember = new XamlMember(this, "Label", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_18_LabeledContentControl_Label);
                xamlMember.Setter = (set_18_LabeledContentControl_Label);
                break;
            case "WelriVio.UI.Controls.LabeledContentControl.LabelTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.LabeledContentControl");
                xamlMember = new XamlMember(this, "LabelTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_19_LabeledContentControl_LabelTemplate);
                xamlMember.Setter = (set_19_LabeledContentControl_LabelTemplate);
                break;
            case "WelriVio.UI.Controls.LabeledContentControl.TopSizingGroup":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.LabeledContentControl");
                xamlMember = new XamlMember(this, "TopSizingGroup", "WelriVio.UI.Controls.SizingGroup");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_20_LabeledContentControl_TopSizingGroup);
                xamlMember.Setter = (set_20_LabeledContentControl_TopSizingGroup);
                break;
            case "WelriVio.UI.Controls.LabeledContentControl.LeftSizingGroup":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.LabeledContentControl");
                xamlMember = new XamlMember(this, "LeftSizingGroup", "WelriVio.UI.Controls.SizingGroup");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_21_LabeledContentControl_LeftSizingGroup);
                xamlMember.Setter = (set_21_LabeledContentControl_LeftSizingGroup);
                break;
            case "WelriVio.UI.Navigation.Shell.MenuContent":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Navigation.Shell");
                xamlMember = new XamlMember(this, "MenuContent", "Windows.UI.Xaml.UIElement");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_22_Shell_MenuContent);
                xamlMember.Setter = (set_22_Shell_MenuContent);
                break;
            case "WelriVio.UI.Navigation.Shell.AppFrame":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Navigation.Shell");
                xamlMember = new XamlMember(this, "AppFrame", "Windows.UI.Xaml.Controls.Frame");
                xamlMember.Getter = (get_23_Shell_AppFrame);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Navigation.Shell.IsMenuOpen":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Navigation.Shell");
                xamlMember = new XamlMember(this, "IsMenuOpen", "Boolean");
                xamlMember.Getter = (get_24_Shell_IsMenuOpen);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Navigation.Shell.IsMenuCollapsed":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Navigation.Shell");
                xamlMember = new XamlMember(this, "IsMenuCollapsed", "Boolean");
                xamlMember.Getter = (get_25_Shell_IsMenuCollapsed);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Controls.Dialog.Result":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.Dialog");
                xamlMember = new XamlMember(this, "Result", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_26_Dialog_Result);
                xamlMember.Setter = (set_26_Dialog_Result);
                break;
            case "WelriVio.UI.Controls.Dialog.IsOpen":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.Dialog");
                xamlMember = new XamlMember(this, "IsOpen", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_27_Dialog_IsOpen);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Controls.Dialog.AllowDismiss":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.Dialog");
                xamlMember = new XamlMember(this, "AllowDismiss", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_28_Dialog_AllowDismiss);
                xamlMember.Setter = (set_28_Dialog_AllowDismiss);
                break;
            case "WelriVio.UI.Forms.FormLayout.Form":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Forms.FormLayout");
                xamlMember = new XamlMember(this, "Form", "WelriVio.UI.Forms.Form");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_29_FormLayout_Form);
                xamlMember.Setter = (set_29_FormLayout_Form);
                break;
            case "WelriVio.UI.Forms.FormLayout.ItemLabelLocation":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Forms.FormLayout");
                xamlMember = new XamlMember(this, "ItemLabelLocation", "WelriVio.UI.Controls.LabelLocation");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_30_FormLayout_ItemLabelLocation);
                xamlMember.Setter = (set_30_FormLayout_ItemLabelLocation);
                break;
            case "WelriVio.UI.Forms.FormLayout.ItemLabelTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Forms.FormLayout");
                xamlMember = new XamlMember(this, "ItemLabelTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_31_FormLayout_ItemLabelTemplate);
                xamlMember.Setter = (set_31_FormLayout_ItemLabelTemplate);
                break;
            case "WelriVio.UI.Forms.FormLayout.FieldTemplateSelector":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Forms.FormLayout");
                xamlMember = new XamlMember(this, "FieldTemplateSelector", "WelriVio.UI.Fields.FieldTemplateSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_32_FormLayout_FieldTemplateSelector);
                xamlMember.Setter = (set_32_FormLayout_FieldTemplateSelector);
                break;
            case "WelriVio.UI.Fields.FieldTemplateSelector.Templates":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Fields.FieldTemplateSelector");
                xamlMember = new XamlMember(this, "Templates", "System.Collections.ObjectModel.ObservableCollection`1<WelriVio.UI.Fields.FieldTemplate>");
                xamlMember.Getter = (get_33_FieldTemplateSelector_Templates);
                xamlMember.Setter = (set_33_FieldTemplateSelector_Templates);
                break;
            case "WelriVio.UI.Fields.FieldTemplate.FieldType":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Fields.FieldTemplate");
                xamlMember = new XamlMember(this, "FieldType", "String");
                xamlMember.Getter = (get_34_FieldTemplate_FieldType);
                xamlMember.Setter = (set_34_FieldTemplate_FieldType);
                break;
            case "WelriVio.UI.Fields.FieldTemplate.DataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Fields.FieldTemplate");
                xamlMember = new XamlMember(this, "DataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_35_FieldTemplate_DataTemplate);
                xamlMember.Setter = (set_35_FieldTemplate_DataTemplate);
                break;
            case "WelriVio.UI.Fields.FieldTemplate.ReadOnlyDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Fields.FieldTemplate");
                xamlMember = new XamlMember(this, "ReadOnlyDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_36_FieldTemplate_ReadOnlyDataTemplate);
                xamlMember.Setter = (set_36_FieldTemplate_ReadOnlyDataTemplate);
                break;
            case "WelriVio.UI.Forms.FormLayout.AddFieldCommand":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Forms.FormLayout");
                xamlMember = new XamlMember(this, "AddFieldCommand", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_37_FormLayout_AddFieldCommand);
                xamlMember.Setter = (set_37_FormLayout_AddFieldCommand);
                break;
            case "WelriVio.UI.Designer.DesignerLayout.IsDesignerActive":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Designer.DesignerLayout");
                xamlMember = new XamlMember(this, "IsDesignerActive", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_38_DesignerLayout_IsDesignerActive);
                xamlMember.Setter = (set_38_DesignerLayout_IsDesignerActive);
                break;
            case "WelriVio.UI.Controls.SignatureControl.SignatureByteArray":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "SignatureByteArray", "Byte[]");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_39_SignatureControl_SignatureByteArray);
                xamlMember.Setter = (set_39_SignatureControl_SignatureByteArray);
                break;
            case "WelriVio.UI.Controls.SignatureControl.LineThinkness":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "LineThinkness", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_40_SignatureControl_LineThinkness);
                xamlMember.Setter = (set_40_SignatureControl_LineThinkness);
                break;
            case "WelriVio.UI.Controls.SignatureControl.HalfLineThinkness":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "HalfLineThinkness", "Double");
                xamlMember.Getter = (get_41_SignatureControl_HalfLineThinkness);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Controls.SignatureControl.MaxSize":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "MaxSize", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_42_SignatureControl_MaxSize);
                xamlMember.Setter = (set_42_SignatureControl_MaxSize);
                break;
            case "WelriVio.UI.Controls.SignatureControl.SignatureDpi":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "SignatureDpi", "Single");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_43_SignatureControl_SignatureDpi);
                xamlMember.Setter = (set_43_SignatureControl_SignatureDpi);
                break;
            case "WelriVio.UI.Controls.SignatureControl.SaveWidth":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "SaveWidth", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_44_SignatureControl_SaveWidth);
                xamlMember.Setter = (set_44_SignatureControl_SaveWidth);
                break;
            case "WelriVio.UI.Controls.SignatureControl.SaveHeight":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.SignatureControl");
                xamlMember = new XamlMember(this, "SaveHeight", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_45_SignatureControl_SaveHeight);
                xamlMember.Setter = (set_45_SignatureControl_SaveHeight);
                break;
            case "WelriVio.UI.Controls.PageHeader.Text":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.PageHeader");
                xamlMember = new XamlMember(this, "Text", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_46_PageHeader_Text);
                xamlMember.Setter = (set_46_PageHeader_Text);
                break;
            case "WelriVio.UI.Controls.PageHeader.RightHeader":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.PageHeader");
                xamlMember = new XamlMember(this, "RightHeader", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_47_PageHeader_RightHeader);
                xamlMember.Setter = (set_47_PageHeader_RightHeader);
                break;
            case "WelriVio.UI.Controls.PageHeader.RightHeaderTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.PageHeader");
                xamlMember = new XamlMember(this, "RightHeaderTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_48_PageHeader_RightHeaderTemplate);
                xamlMember.Setter = (set_48_PageHeader_RightHeaderTemplate);
                break;
            case "WelriVio.UI.Lists.ListDataControlBase.ListData":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.ListDataControlBase");
                xamlMember = new XamlMember(this, "ListData", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_49_ListDataControlBase_ListData);
                xamlMember.Setter = (set_49_ListDataControlBase_ListData);
                break;
            case "WelriVio.UI.Lists.ListDataControlBase.Header":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.ListDataControlBase");
                xamlMember = new XamlMember(this, "Header", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_50_ListDataControlBase_Header);
                xamlMember.Setter = (set_50_ListDataControlBase_Header);
                break;
            case "WelriVio.UI.Lists.ListDataControlBase.NoItemsText":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.ListDataControlBase");
                xamlMember = new XamlMember(this, "NoItemsText", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_51_ListDataControlBase_NoItemsText);
                xamlMember.Setter = (set_51_ListDataControlBase_NoItemsText);
                break;
            case "WelriVio.UI.Lists.ListDataControlBase.ItemTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.ListDataControlBase");
                xamlMember = new XamlMember(this, "ItemTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_52_ListDataControlBase_ItemTemplate);
                xamlMember.Setter = (set_52_ListDataControlBase_ItemTemplate);
                break;
            case "WelriVio.UI.Lists.ListDataControlBase.ItemTemplateSelector":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.ListDataControlBase");
                xamlMember = new XamlMember(this, "ItemTemplateSelector", "Windows.UI.Xaml.Controls.DataTemplateSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_53_ListDataControlBase_ItemTemplateSelector);
                xamlMember.Setter = (set_53_ListDataControlBase_ItemTemplateSelector);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox.Text":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox");
                xamlMember = new XamlMember(this, "Text", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_54_MaskedTextBox_Text);
                xamlMember.Setter = (set_54_MaskedTextBox_Text);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox.Mask":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox");
                xamlMember = new XamlMember(this, "Mask", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_55_MaskedTextBox_Mask);
                xamlMember.Setter = (set_55_MaskedTextBox_Mask);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox.IsValid":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox");
                xamlMember = new XamlMember(this, "IsValid", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_56_MaskedTextBox_IsValid);
                xamlMember.Setter = (set_56_MaskedTextBox_IsValid);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox.IsValidMask":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox");
                xamlMember = new XamlMember(this, "IsValidMask", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_57_MaskedTextBox_IsValidMask);
                xamlMember.Setter = (set_57_MaskedTextBox_IsValidMask);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox.DisplayMask":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox");
                xamlMember = new XamlMember(this, "DisplayMask", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_58_MaskedTextBox_DisplayMask);
                xamlMember.Setter = (set_58_MaskedTextBox_DisplayMask);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox.CharacterReceived":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox");
                xamlMember = new XamlMember(this, "CharacterReceived", "System.Action`2<Windows.UI.Core.CoreWindow, Windows.UI.Core.CharacterReceivedEventArgs>");
                xamlMember.Getter = (get_59_MaskedTextBox_CharacterReceived);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Helpers.VisualStateHelper.VisualStateProperty":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Helpers.VisualStateHelper");
                xamlMember = new XamlMember(this, "VisualStateProperty", "String");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsDependencyProperty();
                xamlMember.SetIsAttachable();
                xamlMember.Getter = (get_60_VisualStateHelper_VisualStateProperty);
                xamlMember.Setter = (set_60_VisualStateHelper_VisualStateProperty);
                break;
            case "WelriVio.Framework.UI.Forms.FormDataControl.FormDataViewModel":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.Framework.UI.Forms.FormDataControl");
                xamlMember = new XamlMember(this, "FormDataViewModel", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_61_FormDataControl_FormDataViewModel);
                xamlMember.Setter = (set_61_FormDataControl_FormDataViewModel);
                break;
            case "WelriVio.Framework.UI.Forms.FormDataControl.Header":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.Framework.UI.Forms.FormDataControl");
                xamlMember = new XamlMember(this, "Header", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_62_FormDataControl_Header);
                xamlMember.Setter = (set_62_FormDataControl_Header);
                break;
            case "WelriVio.UI.Charts.LineChartAxis.Model":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Charts.LineChartAxis");
                xamlMember = new XamlMember(this, "Model", "WelriVio.UI.Charts.LineChartModel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_63_LineChartAxis_Model);
                xamlMember.Setter = (set_63_LineChartAxis_Model);
                break;
            case "WelriVio.UI.Charts.LineChartAxis.YAxisFormat":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Charts.LineChartAxis");
                xamlMember = new XamlMember(this, "YAxisFormat", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_64_LineChartAxis_YAxisFormat);
                xamlMember.Setter = (set_64_LineChartAxis_YAxisFormat);
                break;
            case "WelriVio.UI.Charts.LineChart.Model":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Charts.LineChart");
                xamlMember = new XamlMember(this, "Model", "WelriVio.UI.Charts.LineChartModel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_65_LineChart_Model);
                xamlMember.Setter = (set_65_LineChart_Model);
                break;
            case "WelriVio.UI.Charts.LineChartDateAxis.Model":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Charts.LineChartDateAxis");
                xamlMember = new XamlMember(this, "Model", "WelriVio.UI.Charts.LineChartModel");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_66_LineChartDateAxis_Model);
                xamlMember.Setter = (set_66_LineChartDateAxis_Model);
                break;
            case "Microsoft.Xaml.Interactivity.Interaction.Behaviors":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactivity.Interaction");
                xamlMember = new XamlMember(this, "Behaviors", "Microsoft.Xaml.Interactivity.BehaviorCollection");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsAttachable();
                xamlMember.Getter = (get_67_Interaction_Behaviors);
                xamlMember.Setter = (set_67_Interaction_Behaviors);
                break;
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.Actions":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "Actions", "Microsoft.Xaml.Interactivity.ActionCollection");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_68_EventTriggerBehavior_Actions);
                xamlMember.SetIsReadOnly();
                break;
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.EventName":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "EventName", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_69_EventTriggerBehavior_EventName);
                xamlMember.Setter = (set_69_EventTriggerBehavior_EventName);
                break;
            case "Microsoft.Xaml.Interactions.Core.EventTriggerBehavior.SourceObject":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.EventTriggerBehavior");
                xamlMember = new XamlMember(this, "SourceObject", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_70_EventTriggerBehavior_SourceObject);
                xamlMember.Setter = (set_70_EventTriggerBehavior_SourceObject);
                break;
            case "Microsoft.Xaml.Interactivity.Behavior.AssociatedObject":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior");
                xamlMember = new XamlMember(this, "AssociatedObject", "Windows.UI.Xaml.DependencyObject");
                xamlMember.Getter = (get_71_Behavior_AssociatedObject);
                xamlMember.SetIsReadOnly();
                break;
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.Command":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "Command", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_72_InvokeCommandAction_Command);
                xamlMember.Setter = (set_72_InvokeCommandAction_Command);
                break;
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.CommandParameter":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "CommandParameter", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_73_InvokeCommandAction_CommandParameter);
                xamlMember.Setter = (set_73_InvokeCommandAction_CommandParameter);
                break;
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverter":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "InputConverter", "Windows.UI.Xaml.Data.IValueConverter");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_74_InvokeCommandAction_InputConverter);
                xamlMember.Setter = (set_74_InvokeCommandAction_InputConverter);
                break;
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterParameter":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "InputConverterParameter", "Object");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_75_InvokeCommandAction_InputConverterParameter);
                xamlMember.Setter = (set_75_InvokeCommandAction_InputConverterParameter);
                break;
            case "Microsoft.Xaml.Interactions.Core.InvokeCommandAction.InputConverterLanguage":
                _ = (XamlUserType)this.GetXamlTypeByName("Microsoft.Xaml.Interactions.Core.InvokeCommandAction");
                xamlMember = new XamlMember(this, "InputConverterLanguage", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_76_InvokeCommandAction_InputConverterLanguage);
                xamlMember.Setter = (set_76_InvokeCommandAction_InputConverterLanguage);
                break;
            case "WelriVio.UI.Controls.MediaControl.MediaBuffer":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.MediaControl");
                xamlMember = new XamlMember(this, "MediaBuffer", "Byte[]");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_77_MediaControl_MediaBuffer);
                xamlMember.Setter = (set_77_MediaControl_MediaBuffer);
                break;
            case "WelriVio.UI.Controls.MediaControl.MediaFilePath":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.MediaControl");
                xamlMember = new XamlMember(this, "MediaFilePath", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_78_MediaControl_MediaFilePath);
                xamlMember.Setter = (set_78_MediaControl_MediaFilePath);
                break;
            case "WelriVio.UI.Controls.MediaControl.CurrentMediaType":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.MediaControl");
                xamlMember = new XamlMember(this, "CurrentMediaType", "WelriVio.UI.Controls.MediaControl.MediaType");
                xamlMember.Getter = (get_79_MediaControl_CurrentMediaType);
                xamlMember.SetIsReadOnly();
                break;
            case "WelriVio.UI.Controls.MediaControl.IsBarVisibility":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.MediaControl");
                xamlMember = new XamlMember(this, "IsBarVisibility", "Windows.UI.Xaml.Visibility");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_80_MediaControl_IsBarVisibility);
                xamlMember.Setter = (set_80_MediaControl_IsBarVisibility);
                break;
            case "WelriVio.UI.Lists.GridListDataControl.PreferredItemHeight":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.GridListDataControl");
                xamlMember = new XamlMember(this, "PreferredItemHeight", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_81_GridListDataControl_PreferredItemHeight);
                xamlMember.Setter = (set_81_GridListDataControl_PreferredItemHeight);
                break;
            case "WelriVio.UI.Lists.GridListDataControl.PreferredItemWidth":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Lists.GridListDataControl");
                xamlMember = new XamlMember(this, "PreferredItemWidth", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_82_GridListDataControl_PreferredItemWidth);
                xamlMember.Setter = (set_82_GridListDataControl_PreferredItemWidth);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.EiDetails.ExecutionInstancesListPage.MapCredentials":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.EiDetails.ExecutionInstancesListPage");
                xamlMember = new XamlMember(this, "MapCredentials", "String");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_83_ExecutionInstancesListPage_MapCredentials);
                xamlMember.Setter = (set_83_ExecutionInstancesListPage_MapCredentials);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.EiDetails.ExecutionInstancesListPage.IsPointerHolding":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.EiDetails.ExecutionInstancesListPage");
                xamlMember = new XamlMember(this, "IsPointerHolding", "Boolean");
                xamlMember.Getter = (get_84_ExecutionInstancesListPage_IsPointerHolding);
                xamlMember.Setter = (set_84_ExecutionInstancesListPage_IsPointerHolding);
                break;
            case "WelriVio.UI.Helpers.ScrollHelper.PassThroughScroll":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Helpers.ScrollHelper");
                xamlMember = new XamlMember(this, "PassThroughScroll", "Boolean");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsDependencyProperty();
                xamlMember.SetIsAttachable();
                xamlMember.Getter = (get_85_ScrollHelper_PassThroughScroll);
                xamlMember.Setter = (set_85_ScrollHelper_PassThroughScroll);
                break;
            case "WelriVio.UI.Helpers.ScrollHelper.IsScrollIndicator":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Helpers.ScrollHelper");
                xamlMember = new XamlMember(this, "IsScrollIndicator", "Boolean");
                xamlMember.SetTargetTypeName("Windows.UI.Xaml.DependencyObject");
                xamlMember.SetIsDependencyProperty();
                xamlMember.SetIsAttachable();
                xamlMember.Getter = (get_86_ScrollHelper_IsScrollIndicator);
                xamlMember.Setter = (set_86_ScrollHelper_IsScrollIndicator);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.Main.TwoFieldGroupingControl.DataItems":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.Main.TwoFieldGroupingControl");
                xamlMember = new XamlMember(this, "DataItems", "System.Collections.ObjectModel.ObservableCollection`1<Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_87_TwoFieldGroupingControl_DataItems);
                xamlMember.Setter = (set_87_TwoFieldGroupingControl_DataItems);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.ColumnIndex":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "ColumnIndex", "Int32");
                xamlMember.Getter = (get_88_GroupedDataItem_ColumnIndex);
                xamlMember.Setter = (set_88_GroupedDataItem_ColumnIndex);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.RowIndex":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "RowIndex", "Int32");
                xamlMember.Getter = (get_89_GroupedDataItem_RowIndex);
                xamlMember.Setter = (set_89_GroupedDataItem_RowIndex);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.HeaderLabel":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "HeaderLabel", "String");
                xamlMember.Getter = (get_90_GroupedDataItem_HeaderLabel);
                xamlMember.Setter = (set_90_GroupedDataItem_HeaderLabel);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.SubheaderLabel":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "SubheaderLabel", "String");
                xamlMember.Getter = (get_91_GroupedDataItem_SubheaderLabel);
                xamlMember.Setter = (set_91_GroupedDataItem_SubheaderLabel);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.ContentLabel":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "ContentLabel", "String");
                xamlMember.Getter = (get_92_GroupedDataItem_ContentLabel);
                xamlMember.SetIsReadOnly();
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.Count":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "Count", "Int32");
                xamlMember.Getter = (get_93_GroupedDataItem_Count);
                xamlMember.Setter = (set_93_GroupedDataItem_Count);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.Filter":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "Filter", "Object");
                xamlMember.Getter = (get_94_GroupedDataItem_Filter);
                xamlMember.Setter = (set_94_GroupedDataItem_Filter);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.Background":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "Background", "Windows.UI.Xaml.Media.SolidColorBrush");
                xamlMember.Getter = (get_95_GroupedDataItem_Background);
                xamlMember.SetIsReadOnly();
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem.SelectedGroupedDataItemCommand":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Main.GroupedDataItem");
                xamlMember = new XamlMember(this, "SelectedGroupedDataItemCommand", "WelriVio.UI.Command");
                xamlMember.Getter = (get_96_GroupedDataItem_SelectedGroupedDataItemCommand);
                xamlMember.Setter = (set_96_GroupedDataItem_SelectedGroupedDataItemCommand);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Behaviors.ItemClickAction.Command":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Behaviors.ItemClickAction");
                xamlMember = new XamlMember(this, "Command", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_97_ItemClickAction_Command);
                xamlMember.Setter = (set_97_ItemClickAction_Command);
                break;
            case "WelriVio.UI.Controls.ProportionDisplayItem.MaxProportion":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.ProportionDisplayItem");
                xamlMember = new XamlMember(this, "MaxProportion", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_98_ProportionDisplayItem_MaxProportion);
                xamlMember.Setter = (set_98_ProportionDisplayItem_MaxProportion);
                break;
            case "WelriVio.UI.Controls.ProportionDisplayItem.Proportion":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.ProportionDisplayItem");
                xamlMember = new XamlMember(this, "Proportion", "Double");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_99_ProportionDisplayItem_Proportion);
                xamlMember.Setter = (set_99_ProportionDisplayItem_Proportion);
                break;
            case "WelriVio.UI.Converters.StateTemplateSelector.Templates":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Converters.StateTemplateSelector");
                xamlMember = new XamlMember(this, "Templates", "System.Collections.ObjectModel.ObservableCollection`1<WelriVio.UI.Converters.StateTemplate>");
                xamlMember.Getter = (get_100_StateTemplateSelector_Templates);
                xamlMember.Setter = (set_100_StateTemplateSelector_Templates);
                break;
            case "WelriVio.UI.Converters.StateTemplate.State":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Converters.StateTemplate");
                xamlMember = new XamlMember(this, "State", "String");
                xamlMember.Getter = (get_101_StateTemplate_State);
                xamlMember.Setter = (set_101_StateTemplate_State);
                break;
            case "WelriVio.UI.Converters.StateTemplate.DataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Converters.StateTemplate");
                xamlMember = new XamlMember(this, "DataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_102_StateTemplate_DataTemplate);
                xamlMember.Setter = (set_102_StateTemplate_DataTemplate);
                break;
            case "WelriVio.UI.Controls.DiagonalPanel.StopLevel":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.DiagonalPanel");
                xamlMember = new XamlMember(this, "StopLevel", "Int32");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_103_DiagonalPanel_StopLevel);
                xamlMember.Setter = (set_103_DiagonalPanel_StopLevel);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails.ObjectList.DisplayList":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.ObjectDetails.ObjectList");
                xamlMember = new XamlMember(this, "DisplayList", "Boolean");
                xamlMember.Getter = (get_104_ObjectList_DisplayList);
                xamlMember.Setter = (set_104_ObjectList_DisplayList);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.DataTemplateSelectors.ObjectTechnicalDataTemplateSelector.AlphaNumericTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.DataTemplateSelectors.ObjectTechnicalDataTemplateSelector");
                xamlMember = new XamlMember(this, "AlphaNumericTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_105_ObjectTechnicalDataTemplateSelector_AlphaNumericTemplate);
                xamlMember.Setter = (set_105_ObjectTechnicalDataTemplateSelector_AlphaNumericTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.DataTemplateSelectors.ObjectTechnicalDataTemplateSelector.NumericTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.DataTemplateSelectors.ObjectTechnicalDataTemplateSelector");
                xamlMember = new XamlMember(this, "NumericTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_106_ObjectTechnicalDataTemplateSelector_NumericTemplate);
                xamlMember.Setter = (set_106_ObjectTechnicalDataTemplateSelector_NumericTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.TypeDesignationDataTemplateSelector.AlphaNumTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.TypeDesignationDataTemplateSelector");
                xamlMember = new XamlMember(this, "AlphaNumTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_107_TypeDesignationDataTemplateSelector_AlphaNumTemplate);
                xamlMember.Setter = (set_107_TypeDesignationDataTemplateSelector_AlphaNumTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.TypeDesignationDataTemplateSelector.NumericTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.TypeDesignationDataTemplateSelector");
                xamlMember = new XamlMember(this, "NumericTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_108_TypeDesignationDataTemplateSelector_NumericTemplate);
                xamlMember.Setter = (set_108_TypeDesignationDataTemplateSelector_NumericTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.MultiDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "MultiDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_109_QuestionTypeDataTemplateSelector_MultiDataTemplate);
                xamlMember.Setter = (set_109_QuestionTypeDataTemplateSelector_MultiDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.YesNoDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "YesNoDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_110_QuestionTypeDataTemplateSelector_YesNoDataTemplate);
                xamlMember.Setter = (set_110_QuestionTypeDataTemplateSelector_YesNoDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.LongDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "LongDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_111_QuestionTypeDataTemplateSelector_LongDataTemplate);
                xamlMember.Setter = (set_111_QuestionTypeDataTemplateSelector_LongDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.TextDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "TextDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_112_QuestionTypeDataTemplateSelector_TextDataTemplate);
                xamlMember.Setter = (set_112_QuestionTypeDataTemplateSelector_TextDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.ButtonDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "ButtonDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_113_QuestionTypeDataTemplateSelector_ButtonDataTemplate);
                xamlMember.Setter = (set_113_QuestionTypeDataTemplateSelector_ButtonDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.PictureDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "PictureDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_114_QuestionTypeDataTemplateSelector_PictureDataTemplate);
                xamlMember.Setter = (set_114_QuestionTypeDataTemplateSelector_PictureDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.SignatureDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "SignatureDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_115_QuestionTypeDataTemplateSelector_SignatureDataTemplate);
                xamlMember.Setter = (set_115_QuestionTypeDataTemplateSelector_SignatureDataTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector.DateTimeDataTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.QuestionTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "DateTimeDataTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_116_QuestionTypeDataTemplateSelector_DateTimeDataTemplate);
                xamlMember.Setter = (set_116_QuestionTypeDataTemplateSelector_DateTimeDataTemplate);
                break;
            case "WelriVio.UI.Controls.FieldControl.Field":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.FieldControl");
                xamlMember = new XamlMember(this, "Field", "WelriVio.UI.Fields.Field");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_117_FieldControl_Field);
                xamlMember.Setter = (set_117_FieldControl_Field);
                break;
            case "WelriVio.UI.Controls.FieldControl.FieldTemplateSelector":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.FieldControl");
                xamlMember = new XamlMember(this, "FieldTemplateSelector", "WelriVio.UI.Fields.FieldTemplateSelector");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_118_FieldControl_FieldTemplateSelector);
                xamlMember.Setter = (set_118_FieldControl_FieldTemplateSelector);
                break;
            case "WelriVio.UI.Controls.FieldControl.IsValid":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.FieldControl");
                xamlMember = new XamlMember(this, "IsValid", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_119_FieldControl_IsValid);
                xamlMember.Setter = (set_119_FieldControl_IsValid);
                break;
            case "WelriVio.UI.Controls.FieldControl.ValidationMessages":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.FieldControl");
                xamlMember = new XamlMember(this, "ValidationMessages", "System.Collections.ObjectModel.ObservableCollection`1<String>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_120_FieldControl_ValidationMessages);
                xamlMember.Setter = (set_120_FieldControl_ValidationMessages);
                break;
            case "WelriVio.UI.Controls.FieldControl.IsRequired":
                _ = (XamlUserType)this.GetXamlTypeByName("WelriVio.UI.Controls.FieldControl");
                xamlMember = new XamlMember(this, "IsRequired", "Boolean");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_121_FieldControl_IsRequired);
                xamlMember.Setter = (set_121_FieldControl_IsRequired);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Behaviors.MultiSelectBehavior.OnUpdateSelectedItems":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Behaviors.MultiSelectBehavior");
                xamlMember = new XamlMember(this, "OnUpdateSelectedItems", "System.Windows.Input.ICommand");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_122_MultiSelectBehavior_OnUpdateSelectedItems);
                xamlMember.Setter = (set_122_MultiSelectBehavior_OnUpdateSelectedItems);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Behaviors.MultiSelectBehavior.SelectedItems":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Behaviors.MultiSelectBehavior");
                xamlMember = new XamlMember(this, "SelectedItems", "System.Collections.ObjectModel.ObservableCollection`1<Object>");
                xamlMember.SetIsDependencyProperty();
                xamlMember.Getter = (get_123_MultiSelectBehavior_SelectedItems);
                xamlMember.Setter = (set_123_MultiSelectBehavior_SelectedItems);
                break;
            case "Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses.BehaviorBase`1<Windows.UI.Xaml.Controls.ListViewBase>.AssociatedObject":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.UILogic.Win.BaseClasses.BehaviorBase`1<Windows.UI.Xaml.Controls.ListViewBase>");
                xamlMember = new XamlMember(this, "AssociatedObject", "Windows.UI.Xaml.Controls.ListViewBase");
                xamlMember.Getter = (get_124_BehaviorBase_AssociatedObject);
                xamlMember.SetIsReadOnly();
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.StockOrderTypeDataTemplateSelector.PurchaseRequisitionTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.StockOrderTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "PurchaseRequisitionTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_125_StockOrderTypeDataTemplateSelector_PurchaseRequisitionTemplate);
                xamlMember.Setter = (set_125_StockOrderTypeDataTemplateSelector_PurchaseRequisitionTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.StockOrderTypeDataTemplateSelector.PurchaseOrderTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.StockOrderTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "PurchaseOrderTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_126_StockOrderTypeDataTemplateSelector_PurchaseOrderTemplate);
                xamlMember.Setter = (set_126_StockOrderTypeDataTemplateSelector_PurchaseOrderTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.StockOrderTypeDataTemplateSelector.RequisitionLineOrderTemplate":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.DataTemplateSelectors.StockOrderTypeDataTemplateSelector");
                xamlMember = new XamlMember(this, "RequisitionLineOrderTemplate", "Windows.UI.Xaml.DataTemplate");
                xamlMember.Getter = (get_127_StockOrderTypeDataTemplateSelector_RequisitionLineOrderTemplate);
                xamlMember.Setter = (set_127_StockOrderTypeDataTemplateSelector_RequisitionLineOrderTemplate);
                break;
            case "Weltador.Mobile.MWorkOrder.Win.Views.EiDetails.ExecutionInstanceList.DisplayList":
                _ = (XamlUserType)this.GetXamlTypeByName("Weltador.Mobile.MWorkOrder.Win.Views.EiDetails.ExecutionInstanceList");
                xamlMember = new XamlMember(this, "DisplayList", "Boolean");
                xamlMember.Getter = (get_128_ExecutionInstanceList_DisplayList);
                xamlMember.Setter = (set_128_ExecutionInstanceList_DisplayList);
                break;
            }
            return xamlMember;
        }
    }
}
