/*
 * Adds an attached Placeholder property that shows gray hint text in empty inputs. A TextBox gets
 * the hint painted as a VisualBrush background, removed on focus and restored on blur while Text
 * is empty. A PasswordBox gets a gray TextBlock added to its parent Grid in the same cell,
 * collapsed whenever the box holds a password or has focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ObreRel.Toolbox {
    public static class TextBoxHelper {
        /// <summary>
        /// The callback fires only when the value changes, so setting the default empty string on a
        /// fresh control attaches no handlers.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
                    DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(string.Empty, OnPlaceholderChanged));

        /// <summary>
        /// Private per-PasswordBox cache of its overlay TextBlock, so later visibility updates
        /// reuse one element instead of adding more.
        /// </summary>
        private static readonly DependencyProperty PlaceholderTextBlockProperty =
            DependencyProperty.RegisterAttached("PlaceholderTextBlock", typeof(TextBlock), typeof(TextBoxHelper));

        public static string GetPlaceholder(Control control) {
            return (string)control.GetValue(PlaceholderProperty);
        }

        public static void SetPlaceholder(Control control, string value) {
            control.SetValue(PlaceholderProperty, value);
        }

        private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is TextBox textBox) {
                // Detaching first makes repeated placeholder changes leave exactly one
                // subscription; removing a handler that was never added does nothing.
                textBox.GotFocus -= RemovePlaceholder;
                textBox.LostFocus -= ShowPlaceholder;

                textBox.GotFocus += RemovePlaceholder;
                textBox.LostFocus += ShowPlaceholder;
                // Called directly so the hint appears before any focus change happens.
                ShowPlaceholder(textBox, null);
            }
            else if (d is PasswordBox passwordBox) {
                passwordBox.PasswordChanged -= PasswordBox_PasswordChanged;
                passwordBox.GotFocus -= PasswordBox_FocusChanged;
                passwordBox.LostFocus -= PasswordBox_FocusChanged;

                passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
                passwordBox.GotFocus += PasswordBox_FocusChanged;
                passwordBox.LostFocus += PasswordBox_FocusChanged;

                // Initial visual state
                UpdatePasswordPlaceholderVisibility(passwordBox);
            }
        }

        /// <summary>
        /// A TextBox shows its hint in gray on its background while empty and unfocused, so its
        /// Text stays empty.
        /// </summary>
        private static void ShowPlaceholder(object sender, RoutedEventArgs e) {
            // With text present nothing is drawn, and the background left by RemovePlaceholder
            // stays.
            if (sender is TextBox textBox && string.IsNullOrEmpty(textBox.Text)) {
                textBox.Background = new VisualBrush(new TextBlock { Text = GetPlaceholder(textBox), Foreground = Brushes.Gray }) {
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left
                };
            }
        }

        /// <summary>
        /// The hint is removed on focus, so typing starts on the normal background.
        /// </summary>
        private static void RemovePlaceholder(object sender, RoutedEventArgs e) {
            if (sender is TextBox textBox) {
                // ClearValue drops the local brush, so the background falls back to the style or
                // default value instead of a fixed color.
                textBox.ClearValue(Control.BackgroundProperty);
            }
        }

        private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e) {
            if (sender is PasswordBox pb) {
                UpdatePasswordPlaceholderVisibility(pb);
            }
        }

        private static void PasswordBox_FocusChanged(object sender, RoutedEventArgs e) {
            if (sender is PasswordBox pb) {
                UpdatePasswordPlaceholderVisibility(pb);
            }
        }

        private static void UpdatePasswordPlaceholderVisibility(PasswordBox pb) {
            string? placeholder = GetPlaceholder(pb);

            // Works only when the PasswordBox sits directly in a Grid; under any other parent no
            // hint is shown.
            Grid? parentGrid = pb.Parent as Grid;
            if (parentGrid == null)
                return;

            TextBlock? placeholderTextBlock = (TextBlock?)pb.GetValue(PlaceholderTextBlockProperty);

            // Create placeholder TextBlock once per PasswordBox
            if (placeholderTextBlock == null) {
                placeholderTextBlock = new TextBlock {
                    Text = placeholder,
                    Foreground = Brushes.Gray,
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    IsHitTestVisible = false // allow clicks through to PasswordBox
                };

                // Copies the row and column so the overlay lies over the PasswordBox in the same
                // grid cell.
                Grid.SetColumn(placeholderTextBlock, Grid.GetColumn(pb));
                Grid.SetRow(placeholderTextBlock, Grid.GetRow(pb));

                pb.SetValue(PlaceholderTextBlockProperty, placeholderTextBlock);
                parentGrid.Children.Add(placeholderTextBlock);
            }

            // Show placeholder only if empty and not focused
            placeholderTextBlock.Visibility =
                string.IsNullOrEmpty(pb.Password) && !pb.IsFocused ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
