// Stand-in for the Input System package: PlayerInput's actions by name, InputAction values, and the
// mouse position. The values come from Host (SetAxis, Hold, Press, MousePosition), which the start
// sets from its input script.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : Behaviour
    {
        public InputActionAsset actions = new InputActionAsset();
    }

    public class InputActionAsset
    {
        readonly Dictionary<string, InputAction> byName = new Dictionary<string, InputAction>();

        public InputAction this[string name] => byName.TryGetValue(name, out var a) ? a : byName[name] = new InputAction(name);
    }

    public class InputAction
    {
        public string name { get; }
        public InputAction(string name) => this.name = name;

        public T ReadValue<T>() where T : struct
            => (T)(object)(Host.axes.TryGetValue(name, out var v) ? v : Vector2.zero);

        public bool IsPressed() => Host.held.Contains(name);
        public bool triggered => Host.pressedFrame.TryGetValue(name, out var f) && f == Host.frame;
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() => Host.MousePosition;
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public Vector2Control position { get; } = new Vector2Control();
    }
}
