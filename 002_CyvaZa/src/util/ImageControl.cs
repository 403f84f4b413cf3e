/*
 * Builds pinch and pan recognizers that zoom and move the view they are attached to. At gesture
 * start each handler records the view's scale or translation in fields shared by all recognizers
 * from one instance. Running updates then apply relative to that start.
 */
using System;
using Xamarin.Forms;

namespace CyvaZa.util
{
    public class ImageControl
    {
        double startScale = 1, startX, startY;

        public PinchGestureRecognizer PinchController()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += (s, e) =>
            {
                var view = (View)s;
                if (e.Status == GestureStatus.Started)
                    startScale = view.Scale;
                else if (e.Status == GestureStatus.Running)
                    view.Scale = Math.Max(1, view.Scale + (e.Scale - 1) * startScale);
            };
            return pinch;
        }

        public PanGestureRecognizer PanController()
        {
            var pan = new PanGestureRecognizer();
            pan.PanUpdated += (s, e) =>
            {
                var view = (View)s;
                if (e.StatusType == GestureStatus.Started)
                {
                    startX = view.TranslationX;
                    startY = view.TranslationY;
                }
                else if (e.StatusType == GestureStatus.Running)
                {
                    view.TranslationX = startX + e.TotalX;
                    view.TranslationY = startY + e.TotalY;
                }
            };
            return pan;
        }
    }
}
