// Stand-in for Unity's input, screen and device settings: no key is pressed but the one a caller presses for a frame
// (`pressed`, released when the frame ends), axes are 0, the mouse stays at 0;
// Screen, Cursor and QualitySettings keep the values the scripts set.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
        Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
    }

    public static partial class Input
    {
        /// <summary>
        /// Always zero in this stub, where Unity reports the pointer's pixel position.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
        /// <summary>
        /// Stays false even while `pressed` is set, unlike Unity, where it is true on the frame any
        /// key goes down.
        /// </summary>
        public static bool anyKeyDown => false;
        public static bool GetKey(KeyCode k) => k != KeyCode.None && k == pressed;   // held for the frame it is pressed
        public static KeyCode pressed;
        public static bool GetKeyDown(KeyCode k) => k != KeyCode.None && k == pressed;
        /// <summary>
        /// Always false here; Unity gives true on the frame a key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode k) => false;
        public static bool GetMouseButtonDown(int b) => false;
        public static bool GetMouseButtonUp(int b) => false;
        public static bool GetButton(string b) => false;
        public static bool GetButtonDown(string b) => false;
        public static float GetAxis(string a) => 0f;
        public static string[] GetJoystickNames() => new string[0];
    }

    public partial struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static partial class Screen
    {
        static Resolution cur = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width => cur.width;
        public static int height => cur.height;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution => cur;
        /// <summary>
        /// A fixed pair of modes, where Unity lists the display's supported resolutions.
        /// </summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        public static void SetResolution(int w, int h, bool full) { cur.width = w; cur.height = h; fullScreen = full; }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public static partial class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>
        /// Does nothing in this stub; Unity swaps the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }

    public static partial class QualitySettings
    {
        static int level = 3;
        public static int vSyncCount { get; set; } = 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static partial class RenderSettings
    {
        public static Color ambientLight { get; set; }
        public static Cubemap customReflection { get; set; }
    }

    public static partial class ScreenCapture
    {
        /// <summary>
        /// Writes no file, unlike Unity, which saves a PNG of the screen.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
    }

    public partial struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }
}
