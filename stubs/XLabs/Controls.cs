// Stands in for XLabs.Forms (namespace XLabs.Forms.Controls), which no registry serves: the check box
// with its own text, and the popup layout, both in plain Xamarin.Forms. The check box has no drawing of
// its own: the text screen prints it (DefaultText and Checked) and toggles it by setting Checked.
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class CheckBox : View
    {
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty DefaultTextProperty =
            BindableProperty.Create(nameof(DefaultText), typeof(string), typeof(CheckBox), string.Empty);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(CheckBox), -1.0);

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        /// <summary>The text shown beside the box.</summary>
        public string DefaultText
        {
            get => (string)GetValue(DefaultTextProperty);
            set => SetValue(DefaultTextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }
    }

    /// <summary>
    /// A ContentView whose content sits in a RelativeLayout, over which ShowPopup places one popup
    /// view at the given constraints. While a popup shows, the content below it takes no input.
    /// </summary>
    public class PopupLayout : ContentView
    {
        readonly RelativeLayout layout = new RelativeLayout();
        View content;
        View popup;

        public PopupLayout()
        {
            base.Content = layout;
        }

        public new View Content
        {
            get => content;
            set
            {
                if (content != null)
                    layout.Children.Remove(content);
                content = value;
                if (content != null)
                {
                    layout.Children.Add(content,
                        Constraint.Constant(0),
                        Constraint.Constant(0),
                        Constraint.RelativeToParent(parent => parent.Width),
                        Constraint.RelativeToParent(parent => parent.Height));
                    content.InputTransparent = popup != null;
                    if (popup != null)
                        layout.RaiseChild(popup);
                }
            }
        }

        public void ShowPopup(View popupView, Constraint xConstraint, Constraint yConstraint, Constraint widthConstraint = null, Constraint heightConstraint = null)
        {
            DismissPopup();
            popup = popupView;
            if (popup == null)
                return;
            if (content != null)
                content.InputTransparent = true;
            layout.Children.Add(popup, xConstraint, yConstraint, widthConstraint, heightConstraint);
            layout.ForceLayout();
        }

        public void DismissPopup()
        {
            if (popup != null)
            {
                layout.Children.Remove(popup);
                popup = null;
            }
            if (content != null)
                content.InputTransparent = false;
        }
    }
}
