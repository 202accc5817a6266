using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace JALREVAN.Plug.RecorderSetting.UI.Adorners
{
    /// <summary>
    /// Marks an input with a validation error: a red frame around it whose tool tip is the error
    /// message.
    /// </summary>
    public class NotifyAdorner : Adorner
    {
        private readonly Border _frame;

        public NotifyAdorner(UIElement adornedElement, string errorMessage)
            : base(adornedElement)
        {
            _frame = new Border
            {
                BorderBrush = Brushes.Red,
                BorderThickness = new Thickness(1),
                Background = Brushes.Transparent,
                ToolTip = errorMessage
            };
            AddVisualChild(_frame);
        }

        /// <summary>
        /// Shows another message on the same mark.
        /// </summary>
        public void ChangeToolTip(string errorMessage)
        {
            _frame.ToolTip = errorMessage;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _frame;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _frame.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _frame.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
