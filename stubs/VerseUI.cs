// A stand-in for the RimWorld (Verse) windows and widgets the mod calls. It draws nothing: each
// control answers the input a host scripts through Root, by the control's label.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Verse
{
    /// <summary>
    /// The game's frame, and a player's input for it: one click or one typed text a frame.
    /// </summary>
    public static class Root
    {
        private static string clickLabel;
        private static bool clickRight;
        private static string typeLabel;
        private static string typedText;

        /// <summary>
        /// Draws every open window, then calls every game component's GameComponentOnGUI.
        /// </summary>
        public static void OnGUI()
        {
            Find.WindowStack.WindowStackOnGUI();
            foreach (GameComponent component in Current.Game.components)
                component.GameComponentOnGUI();

            string missed = clickLabel ?? typeLabel;
            clickLabel = typeLabel = typedText = null;
            if (missed != null)
                throw new InvalidOperationException("Nothing labelled '" + missed + "' was drawn to take the input.");
        }

        public static void Click(string label, bool right = false)
        {
            clickLabel = label;
            clickRight = right;
            OnGUI();
        }

        /// <summary>
        /// Types into the text box of that label; a bare text field has the label "".
        /// </summary>
        public static void Type(string label, string text)
        {
            typeLabel = label;
            typedText = text;
            OnGUI();
        }

        internal static bool TakeClick(string label, bool right = false)
        {
            if (clickLabel == null || clickLabel != label || clickRight != right)
                return false;
            clickLabel = null;
            return true;
        }

        internal static bool TakeText(string label, out string text)
        {
            text = typedText;
            if (typeLabel == null || typeLabel != label)
                return false;
            typeLabel = null;
            return true;
        }
    }

    public abstract class Window
    {
        public bool absorbInputAroundWindow;
        public bool forcePause;
        public bool closeOnAccept = true;

        public virtual Vector2 InitialSize => new Vector2(500f, 500f);

        public bool IsOpen => Find.WindowStack.IsOpen(this);

        public abstract void DoWindowContents(Rect inRect);

        public virtual void Close(bool doCloseSound = true)
        {
            // doCloseSound is passed on but ignored, so no sound plays here, while the game plays
            // the window's close sound.
            Find.WindowStack.TryRemove(this, doCloseSound);
        }
    }

    public class WindowStack
    {
        private readonly List<Window> windows = new List<Window>();

        public bool WindowsForcePause => windows.Any(w => w.forcePause);

        public T WindowOfType<T>() where T : Window => windows.OfType<T>().FirstOrDefault();

        public bool IsOpen(Window window) => windows.Contains(window);

        public void Add(Window window)
        {
            if (!windows.Contains(window))
                windows.Add(window);
        }

        public bool TryRemove(Window window, bool doCloseSound = true) => windows.Remove(window);

        public void WindowStackOnGUI()
        {
            foreach (Window window in windows.ToList())
            {
                if (windows.Contains(window))
                    window.DoWindowContents(new Rect(0f, 0f, window.InitialSize.x - 36f, window.InitialSize.y - 36f));
            }
        }
    }

    public class FloatMenuOption
    {
        public string Label;
        public Action action;

        public FloatMenuOption(string label, Action action)
        {
            Label = label;
            this.action = action;
        }
    }

    /// <summary>
    /// Its options are buttons; clicking one runs it and closes the menu.
    /// </summary>
    public class FloatMenu : Window
    {
        private readonly List<FloatMenuOption> options;

        public FloatMenu(List<FloatMenuOption> options)
        {
            this.options = options;
        }

        public override void DoWindowContents(Rect inRect)
        {
            foreach (FloatMenuOption option in options)
            {
                if (Widgets.ButtonText(inRect.TopPartPixels(30f), option.Label))
                {
                    option.action();
                    Close();
                }
            }
        }
    }

    public static class Widgets
    {
        public static void Label(Rect rect, string label)
        { }

        public static void DrawBox(Rect rect)
        { }

        public static void DrawHighlightIfMouseover(Rect rect)
        { }

        public static bool ButtonText(Rect rect, string label, bool drawBackground = true, bool doMouseoverSound = true, bool active = true)
            => active && Root.TakeClick(label);

        public static bool RadioButtonLabeled(Rect rect, string labelText, bool chosen) => Root.TakeClick(labelText);

        public static void CheckboxLabeled(Rect rect, string label, ref bool checkOn)
        {
            if (Root.TakeClick(label))
                checkOn = !checkOn;
        }

        public static string TextField(Rect rect, string text) => Root.TakeText("", out string typed) ? typed : text;
    }

    public static class TooltipHandler
    {
        /// <summary>
        /// Shows no tooltip here, unlike the game, where the tip appears while the mouse is over
        /// the rect.
        /// </summary>
        public static void TipRegion(Rect rect, string tip)
        { }
    }

    public static class Text
    {
        public static TextAnchor Anchor;
    }

    public static class UI
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; in the game these follow the screen size and the UI scale.
        /// </summary>
        public static int screenWidth = 1920;
        public static int screenHeight = 1080;
    }

    public static class GenUI
    {
        public static void ResetLabelAlign()
        {
            Text.Anchor = TextAnchor.UpperLeft;
        }

        public static Rect TopPartPixels(this Rect rect, float pixels) => new Rect(rect.x, rect.y, rect.width, pixels);

        public static Rect BottomPartPixels(this Rect rect, float pixels) => new Rect(rect.x, rect.yMax - pixels, rect.width, pixels);

        public static Rect LeftHalf(this Rect rect) => new Rect(rect.x, rect.y, rect.width / 2f, rect.height);

        public static Rect RightHalf(this Rect rect) => new Rect(rect.x + rect.width / 2f, rect.y, rect.width / 2f, rect.height);

        public static Rect ContractedBy(this Rect rect, float margin)
            => new Rect(rect.x + margin, rect.y + margin, rect.width - 2f * margin, rect.height - 2f * margin);
    }
}
