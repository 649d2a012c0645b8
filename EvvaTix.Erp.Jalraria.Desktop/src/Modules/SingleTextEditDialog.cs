using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EvvaTix.Erp.Jalraria.Desktop.Modules;

/// <summary>
/// Modal dialog that edits one text value; the caller reads Value only after ShowDialog returns
/// true. Its static Label and DialogShell give the other dialogs the same look.
/// </summary>
public sealed class SingleTextEditDialog : Window
{
    private readonly TextBox _valueTextBox = new() { Height = 34 };

    public SingleTextEditDialog(string caption, string value)
    {
        Title = caption;
        Width = 480;
        SizeToContent = SizeToContent.Height;
        ResizeMode = ResizeMode.NoResize;
        WindowStyle = WindowStyle.None;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Background = Brushes.White;
        _valueTextBox.Text = value;

        var save = ModulePageBase.ActionButton("✓", "Kaydet");
        var cancel = ModulePageBase.ActionButton("×", "Vazgeç");
        // A blank value leaves the dialog open, as in the other definition dialogs.
        save.Click += (_, _) => { if (!string.IsNullOrWhiteSpace(_valueTextBox.Text)) DialogResult = true; };
        save.IsDefault = true;
        cancel.Click += (_, _) => DialogResult = false;
        cancel.IsCancel = true;

        var body = new StackPanel { Margin = new Thickness(24) };
        body.Children.Add(Label(caption));
        _valueTextBox.Margin = new Thickness(0, 6, 0, 18);
        body.Children.Add(_valueTextBox);
        body.Children.Add(ModulePageBase.Toolbar(save, cancel));
        Content = DialogShell(caption, body);
        Loaded += (_, _) => _valueTextBox.Focus();
    }

    public string Value => _valueTextBox.Text.Trim();

    public static TextBlock Label(string text) => new()
    {
        Text = text,
        FontWeight = FontWeights.SemiBold,
        Margin = new Thickness(0, 0, 12, 12),
        Foreground = new SolidColorBrush(Color.FromRgb(80, 80, 80)),
    };

    /// <summary>
    /// Frame for a borderless dialog: a title bar that drags the window, the body below it.
    /// </summary>
    public static UIElement DialogShell(string title, UIElement body)
    {
        var titleBar = new Border
        {
            Background = new SolidColorBrush(Color.FromRgb(30, 64, 138)),
            Padding = new Thickness(16, 10, 16, 10),
            Child = new TextBlock { Text = title, Foreground = Brushes.White, FontSize = 15, FontWeight = FontWeights.SemiBold },
        };
        titleBar.MouseLeftButtonDown += (_, e) => { if (e.ButtonState == MouseButtonState.Pressed) Window.GetWindow(titleBar)?.DragMove(); };
        var panel = new DockPanel();
        DockPanel.SetDock(titleBar, Dock.Top);
        panel.Children.Add(titleBar);
        panel.Children.Add(body);
        return new Border
        {
            BorderBrush = new SolidColorBrush(Color.FromRgb(30, 64, 138)),
            BorderThickness = new Thickness(1),
            Child = panel,
        };
    }
}
