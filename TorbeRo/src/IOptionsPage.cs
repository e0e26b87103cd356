/*
 * Declares the contract an options tab page keeps with its host, and Win32 input records with the
 * user32 imports that send them as synthetic mouse, keyboard or hardware input.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

public interface IOptionsPage
{
    bool Apply();
    void Cancel();
    void Init();
    TabPage TabPage { get; set; }
    bool IsChanged { get; }
    bool IsValid { get; }
    string ErrorMessage { get; }
    bool IsInit { get; }
    bool IsSaveInBackground { get; }
    bool IsRestartService { get; }
    /// <summary>
    /// Shaped as BackgroundWorker DoWork and RunWorkerCompleted handlers, so a page's loading can
    /// be wired straight to a worker.
    /// </summary>
    void InitDoWork(object sender, DoWorkEventArgs e);
    void InitCompleted(object sender, RunWorkerCompletedEventArgs e);
    void SetFocusToInvalidControl();
    event EventHandler Changed;
}

public struct MouseInput
{
    public int DeltaX;
    public int DeltaY;
    public uint MouseData;
    public uint Flags;
    public uint Time;
    public IntPtr ExtraInfo;
}

public struct KeyboardInput
{
    public ushort KeyCode;
    public ushort ScanCode;
    public uint Flags;
    public uint Time;
    public IntPtr ExtraInfo;
}

public struct HardwareInput
{
    public uint Message;
    public ushort ParamLow;
    public ushort ParamHigh;
}

public struct InputEvent
{
    /// <summary>
    /// Compared with NativeMethods.InputMouse, InputKeyboard or InputHardware to say which kind of
    /// record Data carries.
    /// </summary>
    public int Type;
    public ValueOverlay Data;
}

public static class NativeMethods
{
    public const int InputMouse = 0;
    public const int InputKeyboard = 1;
    public const int InputHardware = 2;

    /// <summary>
    /// Each flag value is a single bit, so several combine with | in MouseInput.Flags or
    /// KeyboardInput.Flags.
    /// </summary>
    public const uint MouseMove = 1u;
    public const uint MouseLeftDown = 2u;
    public const uint MouseLeftUp = 4u;
    public const uint MouseRightDown = 8u;

    public const uint KeyExtendedKey = 1u;
    public const uint KeyUp = 2u;

    public const uint KeyScanCode = 8u;
    public const uint KeyUnicode = 4u;
    public const uint MouseRightUp = 16u;
    public const uint MouseMiddleDown = 32u;
    public const uint MouseMiddleUp = 64u;
    public const uint MouseXDown = 128u;
    public const uint MouseXUp = 256u;
    public const uint MouseWheel = 2048u;
    public const uint MouseHorizontalWheel = 4096u;
    public const uint MouseAbsoluteMove = 8192u;
    public const uint MouseVirtualDesk = 16384u;
    public const uint MouseAbsolute = 32768u;

    /// <summary>
    /// Returns how many records were inserted; size is the byte size of one record, and
    /// SetLastError lets Marshal.GetLastWin32Error report why a short count happened.
    /// </summary>
    [DllImport("user32.dll", EntryPoint = "SendInput", SetLastError = true)]
    public static extern uint SendInput(uint inputCount, InputEvent[] inputs, int size);

    [DllImport("user32.dll", EntryPoint = "GetMessageExtraInfo")]
    public static extern IntPtr GetMessageExtraInfo();
}
