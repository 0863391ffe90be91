#pragma warning disable 1591

namespace Weltador.Mobile.MWorkOrder.Win.Weltador_Mobile_MWorkOrder_Win_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks"," 14.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders is null)
                {
                    _otherProviders = new global::System.Collections.Generic.List<global::Windows.UI.Xaml.Markup.IXamlMetadataProvider>();
                    global::Windows.UI.Xaml.Markup.IXamlMetadataProvider xmlp;

                    xmlp = new global::WelriVio.Framework.WelriVio_Framework_Win_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlp);

                    xmlp = new global::WelriVio.UI.WelriVio_UI_Win_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlp);

                    xmlp = new global::ZXing.Net.Mobile.ZXing_Net_Mobile_WindowsUniversal_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(xmlp);

                }
                return _otherProviders;
            }
        }
        
        private global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Windows.UI.Xaml.Markup.IXamlType notConstructibleCachedType = null;
            foreach (global::Windows.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(typeName);
                if (xamlType is null)
                {
                    continue;
                }
                if (xamlType.IsConstructible)
                {
                    return xamlType;
                }
                notConstructibleCachedType = xamlType;
            }
            return notConstructibleCachedType;
        }

        private global::Windows.UI.Xaml.Markup.IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType xamlType = null;
            global::Windows.UI.Xaml.Markup.IXamlType notConstructibleCachedType = null;
            foreach (global::Windows.UI.Xaml.Markup.IXamlMetadataProvider provider in OtherProviders)
            {
                xamlType = provider.GetXamlType(type);
                if (xamlType is null)
                {
                    continue;
                }
                if (xamlType.IsConstructible)
                {
                    return xamlType;
                }
                notConstructibleCachedType = xamlType;
            }
            return notConstructibleCachedType;
        }


        // Property Getters/Setters

        private object get_0_DetailDisplayStateSelector_SelectedState(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Controls.DetailDisplayStateSelector)instance).SelectedState;
        }

        private void set_0_DetailDisplayStateSelector_SelectedState(object instance, object Value)
        {
            ((global::Weltador.Mobile.MWorkOrder.Win.Controls.DetailDisplayStateSelector)instance).SelectedState = (global::Weltador.Mobile.MWorkOrder.UILogic.Win.Details.DetailDisplayState)Value;
        }
        private object get_1_HeaderedContentControl_Header(object instance)
        {
            return ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).Header;
        }

        private void set_1_HeaderedContentControl_Header(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).Header = Value;
        }
        private object get_2_HeaderedContentControl_HeaderTemplate(object instance)
        {
            return ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).HeaderTemplate;
        }

        private void set_2_HeaderedContentControl_HeaderTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).HeaderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_3_HeaderedContentControl_SubheaderTemplate(object instance)
        {
            return ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).SubheaderTemplate;
        }

        private void set_3_HeaderedContentControl_SubheaderTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).SubheaderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_4_HeaderedContentControl_Subheader(object instance)
        {
            return ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).Subheader;
        }

        private void set_4_HeaderedContentControl_Subheader(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.HeaderedContentControl)instance).Subheader = Value;
        }
        private object get_5_SummaryPanel_ItemTemplate(object instance)
        {
            return ((global::WelriVio.UI.Summaries.SummaryPanel)instance).ItemTemplate;
        }

        private void set_5_SummaryPanel_ItemTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Summaries.SummaryPanel)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_6_SummaryPanel_SummaryDef(object instance)
        {
            return ((global::WelriVio.UI.Summaries.SummaryPanel)instance).SummaryDef;
        }

        private void set_6_SummaryPanel_SummaryDef(object instance, object Value)
        {
            ((global::WelriVio.UI.Summaries.SummaryPanel)instance).SummaryDef = (global::WelriVio.UI.Summaries.SummaryDef)Value;
        }
        private object get_7_SummaryPanel_IsFirstRowBold(object instance)
        {
            return ((global::WelriVio.UI.Summaries.SummaryPanel)instance).IsFirstRowBold;
        }

        private void set_7_SummaryPanel_IsFirstRowBold(object instance, object Value)
        {
            ((global::WelriVio.UI.Summaries.SummaryPanel)instance).IsFirstRowBold = (bool)Value;
        }
        private object get_8_StateValueSelector_Values(object instance)
        {
            return ((global::WelriVio.UI.Converters.StateValueSelector)instance).Values;
        }

        private void set_8_StateValueSelector_Values(object instance, object Value)
        {
            ((global::WelriVio.UI.Converters.StateValueSelector)instance).Values = (global::System.Collections.ObjectModel.ObservableCollection<global::WelriVio.UI.Converters.StateValue>)Value;
        }
        private object get_9_StateValue_Value(object instance)
        {
            return ((global::WelriVio.UI.Converters.StateValue)instance).Value;
        }

        private void set_9_StateValue_Value(object instance, object Value)
        {
            ((global::WelriVio.UI.Converters.StateValue)instance).Value = Value;
        }
        private object get_10_StateValue_State(object instance)
        {
            return ((global::WelriVio.UI.Converters.StateValue)instance).State;
        }

        private void set_10_StateValue_State(object instance, object Value)
        {
            ((global::WelriVio.UI.Converters.StateValue)instance).State = (string)Value;
        }
        private object get_11_DesignerLayoutPanel_HorizontalPadding(object instance)
        {
            return ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).HorizontalPadding;
        }

        private void set_11_DesignerLayoutPanel_HorizontalPadding(object instance, object Value)
        {
            ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).HorizontalPadding = (double)Value;
        }
        private object get_12_DesignerLayoutPanel_RightAlignLastColumn(object instance)
        {
            return ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).RightAlignLastColumn;
        }

        private void set_12_DesignerLayoutPanel_RightAlignLastColumn(object instance, object Value)
        {
            ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).RightAlignLastColumn = (bool)Value;
        }
        private object get_13_DesignerLayoutPanel_VerticalPadding(object instance)
        {
            return ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).VerticalPadding;
        }

        private void set_13_DesignerLayoutPanel_VerticalPadding(object instance, object Value)
        {
            ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).VerticalPadding = (double)Value;
        }
        private object get_14_DesignerLayoutPanel_AlignLabels(object instance)
        {
            return ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).AlignLabels;
        }

        private void set_14_DesignerLayoutPanel_AlignLabels(object instance, object Value)
        {
            ((global::WelriVio.UI.Designer.DesignerLayoutPanel)instance).AlignLabels = (bool)Value;
        }
        private object get_15_DesignerLayoutPanel_Row(object instance)
        {
            return global::WelriVio.UI.Designer.DesignerLayoutPanel.GetRow((global::Windows.UI.Xaml.DependencyObject)instance);
        }

        private void set_15_DesignerLayoutPanel_Row(object instance, object Value)
        {
            global::WelriVio.UI.Designer.DesignerLayoutPanel.SetRow((global::Windows.UI.Xaml.DependencyObject)instance, (int)Value);
        }
        private object get_16_DesignerLayoutPanel_Column(object instance)
        {
            return global::WelriVio.UI.Designer.DesignerLayoutPanel.GetColumn((global::Windows.UI.Xaml.DependencyObject)instance);
        }

        private void set_16_DesignerLayoutPanel_Column(object instance, object Value)
        {
            global::WelriVio.UI.Designer.DesignerLayoutPanel.SetColumn((global::Windows.UI.Xaml.DependencyObject)instance, (int)Value);
        }
        private object get_17_LabeledContentControl_LabelLocation(object instance)
        {
            return ((global::WelriVio.UI.Controls.LabeledContentControl)instance).LabelLocation;
        }

        private void set_17_LabeledContentControl_LabelLocation(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.LabeledContentControl)instance).LabelLocation = (global::WelriVio.UI.Controls.LabelLocation)Value;
        }
        private object get_18_LabeledContentControl_Label(object instance)
        {
            return ((global::WelriVio.UI.Controls.LabeledContentControl)instance).Label;
        }

        private void set_18_LabeledContentControl_Label(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.LabeledContentControl)instance).Label = (object)Value;
        }
        private object get_19_LabeledContentControl_LabelTemplate(object instance)
        {
            return ((global::WelriVio.UI.Controls.LabeledContentControl)instance).LabelTemplate;
        }

        private void set_19_LabeledContentControl_LabelTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.LabeledContentControl)instance).LabelTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_20_LabeledContentControl_TopSizingGroup(object instance)
        {
            return ((global::WelriVio.UI.Controls.LabeledContentControl)instance).TopSizingGroup;
        }

        private void set_20_LabeledContentControl_TopSizingGroup(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.LabeledContentControl)instance).TopSizingGroup = (global::WelriVio.UI.Controls.SizingGroup)Value;
        }
        private object get_21_LabeledContentControl_LeftSizingGroup(object instance)
        {
            return ((global::WelriVio.UI.Controls.LabeledContentControl)instance).LeftSizingGroup;
        }

        private void set_21_LabeledContentControl_LeftSizingGroup(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.LabeledContentControl)instance).LeftSizingGroup = (global::WelriVio.UI.Controls.SizingGroup)Value;
        }
        private object get_22_Shell_MenuContent(object instance)
        {
            return ((global::WelriVio.UI.Navigation.Shell)instance).MenuContent;
        }

        private void set_22_Shell_MenuContent(object instance, object Value)
        {
            ((global::WelriVio.UI.Navigation.Shell)instance).MenuContent = (global::Windows.UI.Xaml.UIElement)Value;
        }
        private object get_23_Shell_AppFrame(object instance)
        {
            return ((global::WelriVio.UI.Navigation.Shell)instance).AppFrame;
        }
        private object get_24_Shell_IsMenuOpen(object instance)
        {
            return ((global::WelriVio.UI.Navigation.Shell)instance).IsMenuOpen;
        }
        private object get_25_Shell_IsMenuCollapsed(object instance)
        {
            return ((global::WelriVio.UI.Navigation.Shell)instance).IsMenuCollapsed;
        }
        private object get_26_Dialog_Result(object instance)
        {
            return ((global::WelriVio.UI.Controls.Dialog)instance).Result;
        }

        private void set_26_Dialog_Result(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.Dialog)instance).Result = Value;
        }
        private object get_27_Dialog_IsOpen(object instance)
        {
            return ((global::WelriVio.UI.Controls.Dialog)instance).IsOpen;
        }
        private object get_28_Dialog_AllowDismiss(object instance)
        {
            return ((global::WelriVio.UI.Controls.Dialog)instance).AllowDismiss;
        }

        private void set_28_Dialog_AllowDismiss(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.Dialog)instance).AllowDismiss = (bool)Value;
        }
        private object get_29_FormLayout_Form(object instance)
        {
            return ((global::WelriVio.UI.Forms.FormLayout)instance).Form;
        }

        private void set_29_FormLayout_Form(object instance, object Value)
        {
            ((global::WelriVio.UI.Forms.FormLayout)instance).Form = (global::WelriVio.UI.Forms.Form)Value;
        }
        private object get_30_FormLayout_ItemLabelLocation(object instance)
        {
            return ((global::WelriVio.UI.Forms.FormLayout)instance).ItemLabelLocation;
        }

        private void set_30_FormLayout_ItemLabelLocation(object instance, object Value)
        {
            ((global::WelriVio.UI.Forms.FormLayout)instance).ItemLabelLocation = (global::WelriVio.UI.Controls.LabelLocation)Value;
        }
        private object get_31_FormLayout_ItemLabelTemplate(object instance)
        {
            return ((global::WelriVio.UI.Forms.FormLayout)instance).ItemLabelTemplate;
        }

        private void set_31_FormLayout_ItemLabelTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Forms.FormLayout)instance).ItemLabelTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_32_FormLayout_FieldTemplateSelector(object instance)
        {
            return ((global::WelriVio.UI.Forms.FormLayout)instance).FieldTemplateSelector;
        }

        private void set_32_FormLayout_FieldTemplateSelector(object instance, object Value)
        {
            ((global::WelriVio.UI.Forms.FormLayout)instance).FieldTemplateSelector = (global::WelriVio.UI.Fields.FieldTemplateSelector)Value;
        }
        private object get_33_FieldTemplateSelector_Templates(object instance)
        {
            return ((global::WelriVio.UI.Fields.FieldTemplateSelector)instance).Templates;
        }

        private void set_33_FieldTemplateSelector_Templates(object instance, object Value)
        {
            ((global::WelriVio.UI.Fields.FieldTemplateSelector)instance).Templates = (global::System.Collections.ObjectModel.ObservableCollection<global::WelriVio.UI.Fields.FieldTemplate>)Value;
        }
        private object get_34_FieldTemplate_FieldType(object instance)
        {
            return ((global::WelriVio.UI.Fields.FieldTemplate)instance).FieldType;
        }

        private void set_34_FieldTemplate_FieldType(object instance, object Value)
        {
            ((global::WelriVio.UI.Fields.FieldTemplate)instance).FieldType = (string)Value;
        }
        private object get_35_FieldTemplate_DataTemplate(object instance)
        {
            return ((global::WelriVio.UI.Fields.FieldTemplate)instance).DataTemplate;
        }

        private void set_35_FieldTemplate_DataTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Fields.FieldTemplate)instance).DataTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_36_FieldTemplate_ReadOnlyDataTemplate(object instance)
        {
            return ((global::WelriVio.UI.Fields.FieldTemplate)instance).ReadOnlyDataTemplate;
        }

        private void set_36_FieldTemplate_ReadOnlyDataTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Fields.FieldTemplate)instance).ReadOnlyDataTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_37_FormLayout_AddFieldCommand(object instance)
        {
            return ((global::WelriVio.UI.Forms.FormLayout)instance).AddFieldCommand;
        }

        private void set_37_FormLayout_AddFieldCommand(object instance, object Value)
        {
            ((global::WelriVio.UI.Forms.FormLayout)instance).AddFieldCommand = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_38_DesignerLayout_IsDesignerActive(object instance)
        {
            return ((global::WelriVio.UI.Designer.DesignerLayout)instance).IsDesignerActive;
        }

        private void set_38_DesignerLayout_IsDesignerActive(object instance, object Value)
        {
            ((global::WelriVio.UI.Designer.DesignerLayout)instance).IsDesignerActive = (bool)Value;
        }
        private object get_39_SignatureControl_SignatureByteArray(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).SignatureByteArray;
        }

        private void set_39_SignatureControl_SignatureByteArray(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.SignatureControl)instance).SignatureByteArray = (byte[])Value;
        }
        private object get_40_SignatureControl_LineThinkness(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).LineThinkness;
        }

        private void set_40_SignatureControl_LineThinkness(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.SignatureControl)instance).LineThinkness = (double)Value;
        }
        private object get_41_SignatureControl_HalfLineThinkness(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).HalfLineThinkness;
        }
        private object get_42_SignatureControl_MaxSize(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).MaxSize;
        }

        private void set_42_SignatureControl_MaxSize(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.SignatureControl)instance).MaxSize = (int)Value;
        }
        private object get_43_SignatureControl_SignatureDpi(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).SignatureDpi;
        }

        private void set_43_SignatureControl_SignatureDpi(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.SignatureControl)instance).SignatureDpi = (float)Value;
        }
        private object get_44_SignatureControl_SaveWidth(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).SaveWidth;
        }

        private void set_44_SignatureControl_SaveWidth(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.SignatureControl)instance).SaveWidth = (int)Value;
        }
        private object get_45_SignatureControl_SaveHeight(object instance)
        {
            return ((global::WelriVio.UI.Controls.SignatureControl)instance).SaveHeight;
        }

        private void set_45_SignatureControl_SaveHeight(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.SignatureControl)instance).SaveHeight = (int)Value;
        }
        private object get_46_PageHeader_Text(object instance)
        {
            return ((global::WelriVio.UI.Controls.PageHeader)instance).Text;
        }

        private void set_46_PageHeader_Text(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.PageHeader)instance).Text = (string)Value;
        }
        private object get_47_PageHeader_RightHeader(object instance)
        {
            return ((global::WelriVio.UI.Controls.PageHeader)instance).RightHeader;
        }

        private void set_47_PageHeader_RightHeader(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.PageHeader)instance).RightHeader = (object)Value;
        }
        private object get_48_PageHeader_RightHeaderTemplate(object instance)
        {
            return ((global::WelriVio.UI.Controls.PageHeader)instance).RightHeaderTemplate;
        }

        private void set_48_PageHeader_RightHeaderTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.PageHeader)instance).RightHeaderTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_49_ListDataControlBase_ListData(object instance)
        {
            return ((global::WelriVio.UI.Lists.ListDataControlBase)instance).ListData;
        }

        private void set_49_ListDataControlBase_ListData(object instance, object Value)
        {
            ((global::WelriVio.UI.Lists.ListDataControlBase)instance).ListData = (object)Value;
        }
        private object get_50_ListDataControlBase_Header(object instance)
        {
            return ((global::WelriVio.UI.Lists.ListDataControlBase)instance).Header;
        }

        private void set_50_ListDataControlBase_Header(object instance, object Value)
        {
            ((global::WelriVio.UI.Lists.ListDataControlBase)instance).Header = (string)Value;
        }
        private object get_51_ListDataControlBase_NoItemsText(object instance)
        {
            return ((global::WelriVio.UI.Lists.ListDataControlBase)instance).NoItemsText;
        }

        private void set_51_ListDataControlBase_NoItemsText(object instance, object Value)
        {
            ((global::WelriVio.UI.Lists.ListDataControlBase)instance).NoItemsText = (string)Value;
        }
        private object get_52_ListDataControlBase_ItemTemplate(object instance)
        {
            return ((global::WelriVio.UI.Lists.ListDataControlBase)instance).ItemTemplate;
        }

        private void set_52_ListDataControlBase_ItemTemplate(object instance, object Value)
        {
            ((global::WelriVio.UI.Lists.ListDataControlBase)instance).ItemTemplate = (global::Windows.UI.Xaml.DataTemplate)Value;
        }
        private object get_53_ListDataControlBase_ItemTemplateSelector(object instance)
        {
            return ((global::WelriVio.UI.Lists.ListDataControlBase)instance).ItemTemplateSelector;
        }

        private void set_53_ListDataControlBase_ItemTemplateSelector(object instance, object Value)
        {
            ((global::WelriVio.UI.Lists.ListDataControlBase)instance).ItemTemplateSelector = (global::Windows.UI.Xaml.Controls.DataTemplateSelector)Value;
        }
        private object get_54_MaskedTextBox_Text(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).Text;
        }

        private void set_54_MaskedTextBox_Text(object instance, object Value)
        {
            ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).Text = (string)Value;
        }
        private object get_55_MaskedTextBox_Mask(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).Mask;
        }

        private void set_55_MaskedTextBox_Mask(object instance, object Value)
        {
            ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).Mask = (string)Value;
        }
        private object get_56_MaskedTextBox_IsValid(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).IsValid;
        }

        private void set_56_MaskedTextBox_IsValid(object instance, object Value)
        {
            ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).IsValid = (bool)Value;
        }
        private object get_57_MaskedTextBox_IsValidMask(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).IsValidMask;
        }

        private void set_57_MaskedTextBox_IsValidMask(object instance, object Value)
        {
            ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).IsValidMask = (bool)Value;
        }
        private object get_58_MaskedTextBox_DisplayMask(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).DisplayMask;
        }

        private void set_58_MaskedTextBox_DisplayMask(object instance, object Value)
        {
            ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).DisplayMask = (string)Value;
        }
        private object get_59_MaskedTextBox_CharacterReceived(object instance)
        {
            return ((global::Weltador.Mobile.MWorkOrder.Win.Views.QuestionnaireControls.MaskedTextBox)instance).CharacterReceived;
        }
        private object get_60_VisualStateHelper_VisualStateProperty(object instance)
        {
            return global::WelriVio.UI.Helpers.VisualStateHelper.GetVisualStateProperty((global::Windows.UI.Xaml.DependencyObject)instance);
        }

        private void set_60_VisualStateHelper_VisualStateProperty(object instance, object Value)
        {
            global::WelriVio.UI.Helpers.VisualStateHelper.SetVisualStateProperty((global::Windows.UI.Xaml.DependencyObject)instance, (string)Value);
        }
        private object get_61_FormDataControl_FormDataViewModel(object instance)
        {
            return ((global::WelriVio.Framework.UI.Forms.FormDataControl)instance).FormDataViewModel;
        }

        private void set_61_FormDataControl_FormDataViewModel(object instance, object Value)
        {
            ((global::WelriVio.Framework.UI.Forms.FormDataControl)instance).FormDataViewModel = (object)Value;
        }
        private object get_62_FormDataControl_Header(object instance)
        {
            return ((global::WelriVio.Framework.UI.Forms.FormDataControl)instance).Header;
        }

        private void set_62_FormDataControl_Header(object instance, object Value)
        {
            ((global::WelriVio.Framework.UI.Forms.FormDataControl)instance).Header = (string)Value;
        }
        private object get_63_LineChartAxis_Model(object instance)
        {
            return ((global::WelriVio.UI.Charts.LineChartAxis)instance).Model;
        }

        private void set_63_LineChartAxis_Model(object instance, object Value)
        {
            ((global::WelriVio.UI.Charts.LineChartAxis)instance).Model = (global::WelriVio.UI.Charts.LineChartModel)Value;
        }
        private object get_64_LineChartAxis_YAxisFormat(object instance)
        {
            return ((global::WelriVio.UI.Charts.LineChartAxis)instance).YAxisFormat;
        }

        private void set_64_LineChartAxis_YAxisFormat(object instance, object Value)
        {
            ((global::WelriVio.UI.Charts.LineChartAxis)instance).YAxisFormat = (string)Value;
        }
        private object get_65_LineChart_Model(object instance)
        {
            return ((global::WelriVio.UI.Charts.LineChart)instance).Model;
        }

        private void set_65_LineChart_Model(object instance, object Value)
        {
            ((global::WelriVio.UI.Charts.LineChart)instance).Model = (global::WelriVio.UI.Charts.LineChartModel)Value;
        }
        private object get_66_LineChartDateAxis_Model(object instance)
        {
            return ((global::WelriVio.UI.Charts.LineChartDateAxis)instance).Model;
        }

        private void set_66_LineChartDateAxis_Model(object instance, object Value)
        {
            ((global::WelriVio.UI.Charts.LineChartDateAxis)instance).Model = (global::WelriVio.UI.Charts.LineChartModel)Value;
        }
        private object get_67_Interaction_Behaviors(object instance)
        {
            return global::Microsoft.Xaml.Interactivity.Interaction.GetBehaviors((global::Windows.UI.Xaml.DependencyObject)instance);
        }

        private void set_67_Interaction_Behaviors(object instance, object Value)
        {
            global::Microsoft.Xaml.Interactivity.Interaction.SetBehaviors((global::Windows.UI.Xaml.DependencyObject)instance, (global::Microsoft.Xaml.Interactivity.BehaviorCollection)Value);
        }
        private object get_68_EventTriggerBehavior_Actions(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).Actions;
        }
        private object get_69_EventTriggerBehavior_EventName(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName;
        }

        private void set_69_EventTriggerBehavior_EventName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName = (string)Value;
        }
        private object get_70_EventTriggerBehavior_SourceObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject;
        }

        private void set_70_EventTriggerBehavior_SourceObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject = (object)Value;
        }
        private object get_71_Behavior_AssociatedObject(object instance)
        {
            return ((global::Microsoft.Xaml.Interactivity.Behavior)instance).AssociatedObject;
        }
        private object get_72_InvokeCommandAction_Command(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command;
        }

        private void set_72_InvokeCommandAction_Command(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_73_InvokeCommandAction_CommandParameter(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter;
        }

        private void set_73_InvokeCommandAction_CommandParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter = (object)Value;
        }
        private object get_74_InvokeCommandAction_InputConverter(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter;
        }

        private void set_74_InvokeCommandAction_InputConverter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter = (global::Windows.UI.Xaml.Data.IValueConverter)Value;
        }
        private object get_75_InvokeCommandAction_InputConverterParameter(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter;
        }

        private void set_75_InvokeCommandAction_InputConverterParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter = (object)Value;
        }
        private object get_76_InvokeCommandAction_InputConverterLanguage(object instance)
        {
            return ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage;
        }

        private void set_76_InvokeCommandAction_InputConverterLanguage(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage = (string)Value;
        }
        private object get_77_MediaControl_MediaBuffer(object instance)
        {
            return ((global::WelriVio.UI.Controls.MediaControl)instance).MediaBuffer;
        }

        private void set_77_MediaControl_MediaBuffer(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.MediaControl)instance).MediaBuffer = (byte[])Value;
        }
        private object get_78_MediaControl_MediaFilePath(object instance)
        {
            return ((global::WelriVio.UI.Controls.MediaControl)instance).MediaFilePath;
        }

        private void set_78_MediaControl_MediaFilePath(object instance, object Value)
        {
            ((global::WelriVio.UI.Controls.MediaControl)instance).MediaFilePath = (string)Value;
        }
        private object get_79_MediaControl_CurrentMediaType(object instance)
        {
            return ((global::WelriVio.UI.Controls.MediaControl)instance).CurrentMediaType;
        }
    }
}

#pragma warning restore 1591
