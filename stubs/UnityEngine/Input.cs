// Stand-in for the engine's Input (mouse and touches), with setters for the host and the tests.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool pressed, down, up;
        static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        // Stand-in only: moves the mouse and sets button 0; Down/Up last until the end of the next frame.
        public static void SetMouse(Vector2 position, bool isPressed)
        {
            mousePosition = position;
            if (isPressed && !pressed) down = true;
            if (!isPressed && pressed) up = true;
            pressed = isPressed;
        }

        // Stand-in only: the touches reported from now on.
        public static void SetTouches(params Touch[] current) => touches = current ?? new Touch[0];

        internal static void EndFrame() => down = up = false;

        internal static void Clear()
        {
            pressed = down = up = false;
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }
}
