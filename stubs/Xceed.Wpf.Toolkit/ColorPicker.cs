// Stand-in for Xceed.Wpf.Toolkit.ColorPicker from the NuGet package Extended.Wpf.Toolkit (not served
// here), with only what ZalsaTia's main window uses: SelectedColor and SelectedColorChanged. It shows a
// drop-down of the named colours of System.Windows.Media.Colors, each with a swatch.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Unlike the toolkit's picker, which also offers a colour canvas for any colour, this stub
    /// lists only the named colours of Colors. A colour set in code that has no name is stored and
    /// reported, but the list then shows no selection.
    /// </summary>
    public class ColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(SelectedColorChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));

        private readonly ComboBox _list = new ComboBox();

        public ColorPicker()
        {
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color c = (Color)p.GetValue(null);
                StackPanel item = new StackPanel { Orientation = Orientation.Horizontal, Tag = c };
                item.Children.Add(new Border { Width = 14, Height = 14, Margin = new Thickness(0, 0, 4, 0), Background = new SolidColorBrush(c), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) });
                item.Children.Add(new TextBlock { Text = p.Name });
                _list.Items.Add(item);
            }
            _list.SelectionChanged += (s, e) =>
            {
                if (_list.SelectedItem is StackPanel item) SelectedColor = (Color)item.Tag;
            };
            Content = _list;
        }

        public Color? SelectedColor
        {
            get => (Color?)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            Color? color = (Color?)e.NewValue;
            // Show the chosen colour in the list when it is a named one.
            picker._list.SelectedItem = picker._list.Items.OfType<StackPanel>().FirstOrDefault(i => color.HasValue && (Color)i.Tag == color.Value);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>((Color?)e.OldValue, color, SelectedColorChangedEvent));
        }
    }
}
