/*
 * Lists the fields of the bound form that are not yet placed on it and appends the user's
 * selection. Each selected field goes on a new row after the current last one.
 */
using System.Linq;
using WelriVio.UI.Fields;
using WelriVio.UI.Observables;
using WelriVio.UI.Resources;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using WinUi = Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Forms
{
	public sealed partial class AddFieldDialog : Controls.Dialog
	{
		public static readonly DependencyProperty FormProperty = DependencyProperty.Register("Form", typeof(Form), typeof(AddFieldDialog), new PropertyMetadata(null, OnFormChanged));

		public Form Form
		{
			get { return (Form)GetValue(FormProperty); }
			set { SetValue(FormProperty, value); }
		}

		private static void OnFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((AddFieldDialog)d).OnFormChanged((Form)e.OldValue, (Form)e.NewValue);
		}

		public AddFieldDialog()
		{
			InitializeComponent();
		}

		private void OnFormChanged(Form oldForm, Form newForm)
		{
			if (Form == null)
			{
				FieldList.ItemsSource = null;
				return;
			}

			ItemGroup otherFieldGroup = new ItemGroup(LocalisedStrings.Other, null);
			// Candidates are AllFields minus the fields already on the form, sorted by designer
			// name so each group lists its fields alphabetically.
			IOrderedEnumerable<Field> fields = Form.AllFields.Except(Form.Fields).OrderBy(x => x.DesignerName);
			// Ungrouped fields share one "Other" group whose null sort order becomes int.MaxValue,
			// which puts it after every ordered group; ties are ordered by name.
			var groups = fields.GroupBy(x => x.Group ?? otherFieldGroup)
				.OrderBy(x => x.Key.SortOrder ?? int.MaxValue).ThenBy(x => x.Key.Name).ToArray();
			if (groups.Length > 1)
			{
				var cvs = new CollectionViewSource();
				cvs.IsSourceGrouped = true;
				cvs.Source = groups;
				FieldList.ItemsSource = cvs.View;
			}
			else
			{
				FieldList.ItemsSource = fields.ToArray();
			}
		}

		private void AcceptButton_Click(object sender, RoutedEventArgs e)
		{
			// Starts from the highest existing row, or 0 on an empty form; with rows 1 and 3
			// present, two selected fields get rows 4 and 5.
			int row = Form.Fields.Any() ? Form.Fields.Select(x => x.Row).Max() : 0;
			foreach (Field field in FieldList.SelectedItems)
			{
				row++;
				field.Row = row;
				field.Column = 0;
				Form.Fields.Add(field);
			}
			Close(null);
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Dismiss();
		}
	}
}
