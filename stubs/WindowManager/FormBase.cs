// Stand-in for the host window manager's WPF dialog base (assembly WindowManager): the window, its
// view model with the parameter set and the OK, Cancel and Apply buttons of the bottom line.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Lornevia.CommonAndInterfaces.Utility.Parameter.User;
using Lornevia.StandIns;

namespace Lornevia.ScreenManagement.WindowManager.FormBase
{
	public class FormBaseViewModel : INotifyPropertyChanged
	{
		private IServiceProvider serviceProvider;
		private bool applyIsEnabled;

		public event PropertyChangedEventHandler PropertyChanged;

		public ParameterSet ParameterSet { get; } = new ParameterSet();
		public string ServerApplicationPrefix { get; set; }

		public bool ApplyIsEnabled
		{
			get { return applyIsEnabled; }
			set
			{
				applyIsEnabled = value;
				Notify("ApplyIsEnabled");
			}
		}

		/// <summary>
		/// Called by the host before the dialog is shown.
		/// </summary>
		public void AttachServices(IServiceProvider provider, object[] parameters)
		{
			serviceProvider = provider;
			AcquireServices(provider, parameters);
		}

		protected virtual void AcquireServices(IServiceProvider provider, object[] parameters)
		{
			InitializeParameters();
		}

		protected virtual void InitializeParameters() { }

		protected void FindServer()
		{
			ServerApplicationPrefix = ((ParameterServerStandIn)serviceProvider.GetService(typeof(ParameterServerStandIn))).Name;
		}

		public void Apply()
		{
			ParameterSet.Apply();
			ApplyIsEnabled = false;
		}

		protected void Notify(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public class FormBase2 : Window
	{
		private FormBaseViewModel viewModel;

		public FormBase2()
		{
			SizeToContent = SizeToContent.WidthAndHeight;
			FrameworkElementFactory buttons = new FrameworkElementFactory(typeof(StackPanel));
			buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
			buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
			foreach (string text in new[] { "OK", "Cancel", "Apply" })
			{
				FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
				button.SetValue(ContentControl.ContentProperty, text);
				button.SetValue(MarginProperty, new Thickness(4));
				button.SetValue(MinWidthProperty, 75.0);
				button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(BottomLineClick));
				if (text == "Apply")
					button.SetBinding(IsEnabledProperty, new Binding("ApplyIsEnabled"));
				buttons.AppendChild(button);
			}
			Resources.Add(new DataTemplateKey(typeof(FormBaseViewModel)), new DataTemplate(typeof(FormBaseViewModel)) { VisualTree = buttons });
		}

		public FormBaseViewModel ViewModel
		{
			get { return viewModel; }
			set
			{
				viewModel = value;
				DataContext = value;
			}
		}

		private void BottomLineClick(object sender, RoutedEventArgs e)
		{
			string text = (string)((Button)sender).Content;
			if (text != "Cancel")
				viewModel.Apply();
			if (text != "Apply")
				Close();
		}
	}
}

namespace Lornevia.FormsAndControls.CommonWpfControls
{
	public static class TabControlHelper
	{
		/// <summary>
		/// Sizes the tab control to its largest tab, so that it does not jump when tabs change.
		/// </summary>
		public static void AdjustToLargestTab(TabControl tabControl)
		{
			Size unbounded = new Size(double.PositiveInfinity, double.PositiveInfinity);
			tabControl.Measure(unbounded);
			FrameworkElement selected = ((TabItem)tabControl.SelectedItem).Content as FrameworkElement;
			Size extra = new Size(tabControl.DesiredSize.Width - selected.DesiredSize.Width, tabControl.DesiredSize.Height - selected.DesiredSize.Height);
			foreach (TabItem tab in tabControl.Items)
			{
				FrameworkElement content = (FrameworkElement)tab.Content;
				content.Measure(unbounded);
				tabControl.MinWidth = Math.Max(tabControl.MinWidth, content.DesiredSize.Width + extra.Width);
				tabControl.MinHeight = Math.Max(tabControl.MinHeight, content.DesiredSize.Height + extra.Height);
			}
		}
	}
}
