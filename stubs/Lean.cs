// Stand-in for Lean Touch and Lean Localization (Lean), which are not on any registry here: the
// static finger events and the current language that the game's scripts use. The host reports a
// finger's move with LeanTouch.Swipe.
using System;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 SwipeDelta;
    }

    public static class LeanTouch
    {
        public static event Action<LeanFinger> OnFingerDrag;
        public static event Action<LeanFinger> OnFingerSwipe;

        /// <summary>A finger dragged over the screen by that many pixels, then lifted.</summary>
        public static void Swipe(Vector2 delta)
        {
            LeanFinger finger = new LeanFinger { SwipeDelta = delta };
            OnFingerDrag?.Invoke(finger);
            OnFingerSwipe?.Invoke(finger);
        }
    }
}

namespace Lean
{
    public static class LeanLocalization
    {
        public static string CurrentLanguage;
    }
}
