// Stand-in for ModernUI for WPF, which the NuGet registry here does not serve.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A window that shows its content above a row holding its buttons.
    /// </summary>
    public class ModernDialog : Window
    {
        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register("Buttons", typeof(IEnumerable<Button>), typeof(ModernDialog));

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public Button OkButton { get; private set; }

        public ModernDialog()
        {
            OkButton = new Button();
            OkButton.Content = "OK";
            OkButton.IsDefault = true;
            OkButton.MinWidth = 80;
            OkButton.Margin = new Thickness(4);
            // a command runs after the button's Click handlers, so a dialog's own handler comes first
            OkButton.Command = new CloseCommand(this);

            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            FrameworkElementFactory buttonPanel = new FrameworkElementFactory(typeof(StackPanel));
            buttonPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory buttonRow = new FrameworkElementFactory(typeof(ItemsControl));
            buttonRow.SetValue(DockPanel.DockProperty, Dock.Bottom);
            buttonRow.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttonRow.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(buttonPanel));
            buttonRow.SetBinding(ItemsControl.ItemsSourceProperty,
                new Binding("Buttons") { RelativeSource = RelativeSource.TemplatedParent });

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(MarginProperty, new Thickness(8));

            FrameworkElementFactory dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(buttonRow);
            dock.AppendChild(content);

            FrameworkElementFactory adorner = new FrameworkElementFactory(typeof(AdornerDecorator));
            adorner.AppendChild(dock);

            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty,
                new Binding("Background") { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(adorner);

            ControlTemplate template = new ControlTemplate(typeof(ModernDialog));
            template.VisualTree = border;
            Template = template;
        }

        private class CloseCommand : ICommand
        {
            private readonly ModernDialog dialog;

            public CloseCommand(ModernDialog dialog)
            {
                this.dialog = dialog;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                dialog.DialogResult = true;
            }
        }

        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton button)
        {
            // In this stub the message appears in the standard system MessageBox, with the given
            // text, title and buttons, and its result is returned. The ModernUI library instead
            // builds and shows a styled ModernDialog with the matching buttons and returns the
            // result chosen there.
            return MessageBox.Show(text, title, button);
        }
    }
}
