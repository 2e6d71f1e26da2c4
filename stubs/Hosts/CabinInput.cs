// Stand-in for the cabin's input hardware: press and release of an action id, raising the subscribed handlers.
using System;
using System.Collections.Generic;
using TellaDor.Services;

namespace Hosts
{
    public class CabinInput : IInputService
    {
        private readonly HashSet<int> held = new HashSet<int>();
        private readonly List<(bool pressed, int action, Action<InputEventData> handler)> handlers = new List<(bool, int, Action<InputEventData>)>();

        public void SubscribeButtonPressed(Action<InputEventData> handler, int action) => handlers.Add((true, action, handler));
        public void SubscribeButtonReleased(Action<InputEventData> handler, int action) => handlers.Add((false, action, handler));
        public void UnsubscribeButtonPressed(Action<InputEventData> handler, int action) => handlers.Remove((true, action, handler));
        public void UnsubscribeButtonReleased(Action<InputEventData> handler, int action) => handlers.Remove((false, action, handler));
        public bool GetButton(int action) => held.Contains(action);

        public void Press(int action) => Raise(held.Add(action), true, action);
        public void Release(int action) => Raise(held.Remove(action), false, action);

        private void Raise(bool changed, bool pressed, int action)
        {
            if (!changed)
                return;
            foreach (var h in handlers.ToArray())
                if (h.pressed == pressed && h.action == action)
                    h.handler(new InputEventData());
        }
    }
}
