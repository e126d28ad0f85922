/*
 * An image view that zooms and pans by changing its own Scale and anchor point rather than moving
 * content inside it. A pinch changes Scale in steps around the pinch origin, and a double tap
 * toggles between MIN_SCALE and MAX_SCALE. Panning while zoomed shifts AnchorX and AnchorY, which
 * the pinch also sets. Returning to MIN_SCALE through a tap or a completed pinch runs
 * ZoomOutCommand when one is set. Every measure pass resets the zoom.
 */
using System;
using System.IO;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Prism.Commands;
using Prism.Common;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Infra.Common.Controls
{
    public class ZoomImage : CachedImage
    {
        private const double MIN_SCALE = 1;
        private const double MAX_SCALE = 10.0;
        /// <summary>
        /// This is how far a running pinch may go past either limit, so Scale stays within 0.85 to
        /// 10.15 until Completed brings it back.
        /// </summary>
        private const double OVERSHOOT = 0.15;

        public static readonly BindableProperty ZoomOutCommandProperty =
            BindableProperty.Create("ZoomOutCommand", typeof(DelegateCommand), typeof(DelegateCommand), null);

        public DelegateCommand ZoomOutCommand
        {
            get { return (DelegateCommand) GetValue(ZoomOutCommandProperty); }
            set { SetValue(ZoomOutCommandProperty, value); }
        }

        #region vars

        private double StartScale, LastX, LastY;
        public static readonly BindableProperty ImgUrlProperty =
            BindableProperty.Create(
                nameof(ImageSource),
                typeof(string),
                typeof(string));

        private double StartX { get; set; }
        private double StartY { get; set; }

        /// <summary>
        /// The setter builds a non-cached UriImageSource, so each assignment reloads the image, and
        /// new Uri throws for null or non-absolute text. A binding on ImgUrlProperty calls SetValue
        /// directly and does not run this setter, so Source changes only through this CLR property.
        /// </summary>
        public string ImgURL
        {
            get => (string) GetValue(ImgUrlProperty);
            set
            {
                string url = value;
                SetValue(ImgUrlProperty, url);
                var imageSource = new UriImageSource();
                imageSource.Uri = new Uri(url);
                imageSource.CachingEnabled = false;

                Source = imageSource;
            }
        }

        /// <summary>
        /// Downloads the whole response synchronously into memory on the calling thread, and
        /// WebClient exceptions propagate to the caller.
        /// </summary>
        MemoryStream GetStreamFromUrl(string url)
        {
            byte[] imageData = null;

            using (var wc = new System.Net.WebClient())
            {
                imageData = wc.DownloadData(url);
            }

            return new MemoryStream(imageData);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// With the anchor at 0,0, scaling grows from the top-left corner until a tap or a pinch
        /// moves the anchor.
        /// </summary>
        public ZoomImage()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);

            var doubleTapController = new TapGestureRecognizer {NumberOfTapsRequired = 2};
            doubleTapController.Tapped += OnTapped;
            GestureRecognizers.Add(doubleTapController);

            Scale = MIN_SCALE;
            TranslationX = TranslationY = 0;
            AnchorX = AnchorY = 0;
        }

        #endregion

        #region Events

        /// <summary>
        /// Zoom and anchor are reset on every measure, so any layout pass, such as a size change,
        /// discards the current zoom.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            Scale = MIN_SCALE;
            TranslationX = TranslationY = 0;
            AnchorX = AnchorY = 0;
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        void OnTapped(object sender, EventArgs e)
        {
            if (Scale > MIN_SCALE)
            {
                this.ScaleTo(MIN_SCALE, 250, Easing.CubicInOut);
                this.TranslateTo(0, 0, 250, Easing.CubicInOut);
                ZoomOutCommand?.Execute();
            }
            else
            {
                AnchorX = AnchorY = 0.5;
                this.ScaleTo(MAX_SCALE, 250, Easing.CubicInOut);
            }
        }

        /// <summary>
        /// Pan moves the anchor rather than the translation and does nothing at MIN_SCALE. Example:
        /// Width 300 and AnchorX 0.5 give StartX 150, and dragging right by 60 gives AnchorX = 1 -
        /// 210/300 = 0.3. Clamp keeps the anchor inside the view.
        /// </summary>
        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Scale > MIN_SCALE)
                switch (e.StatusType)
                {
                    case GestureStatus.Started:
                        // Store the translation delta's of the wrapped image
                        StartX = ((1 - AnchorX) * Width);
                        StartY = ((1 - AnchorY) * Height);
                        break;
                    case GestureStatus.Running:
                        AnchorX = Clamp(1 - (StartX + e.TotalX) / Width, 0, 1);
                        AnchorY = Clamp(1 - (StartY + e.TotalY) / Height, 0, 1);
                        break;
                }
        }

        /// <summary>
        /// While running, only the direction of e.Scale counts, not its size. Each update adds or
        /// removes 10% of the scale recorded at pinch start; for example, StartScale 2 gives steps
        /// of 0.2, so three growing updates take Scale from 2 to 2.6.
        /// </summary>
        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    StartScale = Scale;
                    AnchorX = e.ScaleOrigin.X;
                    AnchorY = e.ScaleOrigin.Y;
                    break;
                case GestureStatus.Running:
                    var current = Scale + (e.Scale > 1 ? 0.1 : -0.1) * StartScale;
                    Scale = Clamp(current, MIN_SCALE - OVERSHOOT, MAX_SCALE + OVERSHOOT);
                    break;
                case GestureStatus.Completed:
                    // Above MAX_SCALE the scale springs back. At or below MIN_SCALE it resets
                    // scale and position and runs ZoomOutCommand. Between the limits it is kept.
                    if (Scale > MAX_SCALE)
                        this.ScaleTo(MAX_SCALE, 250, Easing.SpringOut);
                    else if (Scale <= MIN_SCALE)
                    {
                        this.ScaleTo(MIN_SCALE, 250, Easing.CubicInOut);
                        this.TranslateTo(0, 0, 250, Easing.CubicOut);
                        ZoomOutCommand?.Execute();
                    }

                    break;
            }
        }

        /// <summary>
        /// Compares through IComparable, so double arguments are boxed for CompareTo.
        /// </summary>
        T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
        {
            if (value.CompareTo(minimum) < 0)
                return minimum;
            else if (value.CompareTo(maximum) > 0)
                return maximum;
            else
                return value;
        }

        #endregion
    }
}
