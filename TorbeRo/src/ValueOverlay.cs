using System.Runtime.InteropServices;

/// <summary>
/// The input of one SendInput event: mouse, keyboard or hardware, over the same memory.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct ValueOverlay
{
    [FieldOffset(0)]
    public MouseInput Mouse;
    [FieldOffset(0)]
    public KeyboardInput Keyboard;
    [FieldOffset(0)]
    public HardwareInput Hardware;
}
