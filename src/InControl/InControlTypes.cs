/*
 * InControl input types: interfaces for listening for a new binding and for reading a control's
 * value and pressed state from a device. Enumerations describe binding kinds, rejections, value
 * ranges, log messages and touch layout.
 */
namespace InControl
{
    public interface BindingSourceListener
    {
        void Reset();
        BindingSource Listen(BindingListenOptions listenOptions, InputDevice device);
    }

    /// <summary>
    /// A duplicate is rejected at one of two scopes: the same action, or anywhere in its action
    /// set.
    /// </summary>
    public enum BindingSourceRejectionType
    {
        None,
        DuplicateBindingOnAction,
        DuplicateBindingOnActionSet
    }

    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource,
        UnknownDeviceBindingSource
    }

    public interface InputControlSource
    {
        float GetValue(InputDevice inputDevice);
        bool GetState(InputDevice inputDevice);
    }

    public enum InputRangeType
    {
        None,
        MinusOneToOne,
        ZeroToOne,
        ZeroToMinusOne,
        ZeroToNegativeInfinity,
        ZeroToPositiveInfinity,
        Everything
    }

    /// <summary>
    /// Pairs log text with its severity.
    /// </summary>
    public struct LogMessage
    {
        public string text;
        public LogMessageType type;
    }

    public enum LogMessageType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Listed column by column, left, then centre, then right, each from top to bottom, so Center
    /// is 4 and BottomRight is 8.
    /// </summary>
    public enum TouchControlAnchor
    {
        TopLeft,
        CenterLeft,
        BottomLeft,
        TopCenter,
        Center,
        BottomCenter,
        TopRight,
        CenterRight,
        BottomRight
    }

    public enum TouchSpriteShape
    {
        Oval,
        Rectangle
    }

    public enum TouchUnitType
    {
        Percent,
        Pixels
    }
}
