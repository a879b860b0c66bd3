/*
 * A WPF control whose rendering adds, after the base drawing, a fixed red one-pixel line from
 * (0,0) to (64,64).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace FlightRecordViewer
{
    class CanvasView : Control
    {
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            var pen = new Pen(Brushes.Red, 1);
            drawingContext.DrawLine(pen, new Point(0, 0), new Point(64, 64));
        }
    }
}
