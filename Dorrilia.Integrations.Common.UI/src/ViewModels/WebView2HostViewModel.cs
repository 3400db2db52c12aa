/*
 * Abstract dialog base for hosting a web view. It holds size and zoom defaults, a target Uri, and
 * a subject for outgoing string messages.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels
{
    using System;
    using System.Reactive.Subjects;
    using BaseClasses;
    using ReactiveUI;

    public abstract class WebView2HostViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Defaults are 1200 by 900 at zoom 0.7, and bindings can change them later.
        /// </summary>
        private int _height = 900;
        private int _width = 1200;
        private double _zoomFactor = 0.7;

        /// <summary>
        /// A plain subject does not buffer, so values pushed before anyone subscribes are not
        /// delivered to later subscribers.
        /// </summary>
        public Subject<string> WebView2MessageQueue { get; } = new Subject<string>();

        protected WebView2HostViewModel(Guid guid) : base(guid)
        {
        }

        public int Height
        {
            get => _height;
            set => this.RaiseAndSetIfChanged(ref _height, value);
        }

        public int Width
        {
            get => _width;
            set => this.RaiseAndSetIfChanged(ref _width, value);
        }

        public double ZoomFactor
        {
            get => _zoomFactor;
            set => this.RaiseAndSetIfChanged(ref _zoomFactor, value);
        }

        /// <summary>
        /// Auto-property without change notification, so bindings do not see updates made after
        /// they first read it.
        /// </summary>
        public Uri Uri { get; set; }
    }
}
