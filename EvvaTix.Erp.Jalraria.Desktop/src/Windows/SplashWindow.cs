using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EvvaTix.Erp.Jalraria.Desktop;

/// <summary>
/// Borderless "loading" window shown while the program starts. A closed window cannot be shown
/// again, so App makes a new one each time.
/// </summary>
public sealed class SplashWindow : Window
{
    public SplashWindow()
    {
        Width = 420;
        Height = 220;
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        // The owner App gives it is a zero-size hidden window, so it is centred on the screen.
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        Background = new SolidColorBrush(Color.FromRgb(30, 64, 138));

        var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        panel.Children.Add(new TextBlock { Text = "Kesinti Takip", FontSize = 28, FontWeight = FontWeights.Bold, Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center });
        panel.Children.Add(new TextBlock { Text = "Calritix İş Uygulamaları", FontSize = 13, Foreground = Brushes.White, Opacity = 0.8, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 4, 0, 24) });
        panel.Children.Add(new TextBlock { Text = "⏳ Yükleniyor...", FontSize = 13, Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center });
        Content = panel;
    }
}
