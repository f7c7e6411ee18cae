/*
 * Builds the row view for each task in the visit page's list. Each row is a two-column grid with
 * the task description on the left and a horizontal group of three checkboxes on the right: done,
 * not done and add reason. Text and the add-reason state bind to the task item itself. Enablement,
 * visibility and commands bind through the page's BindingContext, so every row follows page-wide
 * state. Styles and converters are looked up by key, in the page's resources first and then in the
 * application's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Galteren;
using Xamarin.Forms.Xaml;

namespace Galteren
{
	public partial class VisitPage : InactivitySensitiveContentPage
	{
		private DataTemplate CreateTaskItemTemplate()
		{
			// Passing the method as the factory means a new grid is built for each realized item
			// instead of one view being shared.
			return new DataTemplate(CreateTaskItemView);
		}

		private object CreateTaskItemView()
		{
			var grid = new Grid
			{
				Margin = new Thickness(0, 0, 0, 6)
			};
			// The star weights 57 and 43 split the row width about 57% to 43% between the
			// description and the buttons.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(57, GridUnitType.Star) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(43, GridUnitType.Star) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var descriptionLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				LineBreakMode = LineBreakMode.WordWrap
			};
			Grid.SetColumn(descriptionLabel, 0);
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			if (Device.RuntimePlatform == Device.Android)
				descriptionLabel.FontSize = 16;
			// When the page's CarePlanEnabled matches "false", the description spans both columns
			// and gets an 8-unit bottom margin.
			descriptionLabel.Triggers.Add(new DataTrigger(typeof(Label))
			{
				Binding = new Binding("BindingContext.CarePlanEnabled", source: this),
				Value = "false",
				Setters =
				{
					new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, 0, 8) },
					new Setter { Property = Grid.ColumnSpanProperty, Value = 2 }
				}
			});
			grid.Children.Add(descriptionLabel);

			var optionGroup = new CustomRadioGroup
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.End,
				Spacing = 0,
				Padding = new Thickness(0),
				Margin = new Thickness(0)
			};
			Grid.SetColumn(optionGroup, 1);
			// Only Android and iOS get a minimum height. Other platforms keep the default.
			if (Device.RuntimePlatform == Device.Android)
				optionGroup.MinimumHeightRequest = 55;
			else if (Device.RuntimePlatform == Device.iOS)
				optionGroup.MinimumHeightRequest = 60;
			// Using source: this binds to the page's view model rather than the task item that is
			// the row's context.
			optionGroup.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.OptionControlsVisible", source: this));
			optionGroup.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CarePlanEnabled", source: this));

			var doneCheckbox = new CustomCheckbox();
			doneCheckbox.SetBinding(Button.TextProperty, new Binding("DoneText"));
			doneCheckbox.SizeChanged += OnCheckboxAppear;
			// A missing resource key yields null here, which casts to a null Style without
			// throwing.
			doneCheckbox.Style = (Style)FindStaticResource("YesButton");
			doneCheckbox.StyleClass = new List<string> { "TaskButton" };
			doneCheckbox.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CarePlanEnabled", source: this));
			doneCheckbox.SetBinding(CustomCheckbox.SelectChangedProperty, new Binding("BindingContext.DoneSelectChangedCommand", source: this));
			// The "." path passes the task item itself as the command parameter, so the page-level
			// command knows which row was tapped.
			doneCheckbox.SetBinding(Button.CommandParameterProperty, new Binding("."));
			optionGroup.Children.Add(doneCheckbox);

			var notDoneCheckbox = new CustomCheckbox();
			notDoneCheckbox.SetBinding(Button.TextProperty, new Binding("LeftNotDoneText"));
			notDoneCheckbox.SizeChanged += OnCheckboxAppear;
			notDoneCheckbox.Style = (Style)FindStaticResource("NoButton");
			notDoneCheckbox.StyleClass = new List<string> { "TaskButton" };
			notDoneCheckbox.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.CarePlanEnabled", source: this));
			notDoneCheckbox.SetBinding(CustomCheckbox.SelectChangedProperty, new Binding("BindingContext.NotDoneSelectChangedCommand", source: this));
			notDoneCheckbox.SetBinding(Button.CommandParameterProperty, new Binding("."));
			optionGroup.Children.Add(notDoneCheckbox);

			var addReasonCheckbox = new CustomCheckbox
			{
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.End
			};
			if (Device.RuntimePlatform == Device.Android)
				addReasonCheckbox.WidthRequest = 30;
			addReasonCheckbox.Text = "+";
			addReasonCheckbox.FontSize = 28;
			addReasonCheckbox.Style = (Style)FindStaticResource("AddButton");
			addReasonCheckbox.StyleClass = new List<string> { "TaskButton" };
			addReasonCheckbox.SizeChanged += OnCheckboxAppear;
			addReasonCheckbox.SetBinding(CustomCheckbox.SelectChangedProperty, new Binding("BindingContext.AddReasonCommand", source: this));
			addReasonCheckbox.SetBinding(Button.CommandParameterProperty, new Binding("."));
			// Unlike the other two buttons, add reason ignores CarePlanEnabled. It is enabled from
			// the item's IsDone and LeftNotDone, combined by the converter stored under
			// AtLeastOneTrueBoolConverter.
			addReasonCheckbox.SetBinding(VisualElement.IsEnabledProperty, new MultiBinding
			{
				Converter = (IMultiValueConverter)FindStaticResource("AtLeastOneTrueBoolConverter"),
				Bindings =
				{
					new Binding("IsDone"),
					new Binding("LeftNotDone")
				}
			});
			optionGroup.Children.Add(addReasonCheckbox);

			grid.Children.Add(optionGroup);
			return grid;
		}

		/// <summary>
		/// Page resources take precedence over application resources. If the key is in neither, or
		/// neither dictionary exists, the result is null.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
