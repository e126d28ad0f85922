// Stand-in for the Rg.Plugins.Popup package: the slide-in/slide-out animation settings a popup page carries.
namespace Rg.Plugins.Popup.Animations
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>How a popup enters and leaves. Nothing is drawn headless, so these are settings only.</summary>
    public interface IPopupAnimation
    {
        uint DurationIn { get; set; }
        uint DurationOut { get; set; }
        bool HasBackgroundAnimation { get; set; }
    }

    public class MoveAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;
        public uint DurationIn { get; set; } = 300;
        public uint DurationOut { get; set; } = 300;
        public bool HasBackgroundAnimation { get; set; } = true;
    }
}
